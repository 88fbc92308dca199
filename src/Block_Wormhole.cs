/*
 * The visual for a wormhole on a hold. SetHoleAppearence parents it at the hold's origin and picks
 * a numbered hole sprite from a 1-based number. It picks a tint from effectColorList by the
 * 0-based index, falling back to white, and starts a tinted idle effect. PlayUseEffect plays the
 * use clip, then stops the animator and restores the body's rest transform. It also plays the
 * named effect on the hold, tinted with the same color. AddDrawingOrder and
 * RevertSpriteSortingOrders shift or reset the hole sprite's order.
 */
using System.Collections.Generic;
using Momo;
using UnityEngine;

public class Block_WormHole : MonoBehaviour
{
    [SerializeField]
    protected Animation animationBody;
    public string usingAnimationClip;

    public tk2dSprite sprite_hole;

    public GameObject idleEffectPrefab;
    MomoEffectBase idleEffect;

    /// <summary>
    /// Indexed by the 0-based hole index; a missing entry gives white.
    /// </summary>
    public List<Color> effectColorList;

    protected DorroRa.InGame.PlayAnimation bodyAnimator;

    Vector3 initScale = Vector3.one;
    Vector3 initPos = Vector3.zero;

    Color whiteColor = Color.white;
    Color effectColor = Color.white;


    // Use this for initialization
    void Awake ()
    {
        bodyAnimator = new DorroRa.InGame.PlayAnimation(animationBody);
    }

    void PlayIdleEffect(Color color)
    {
        if (idleEffect == null && idleEffectPrefab != null)
        {
            GameObject eff = Instantiate(idleEffectPrefab, transform) as GameObject;

            idleEffect = eff.GetComponent<MomoEffectBase>();
        }

        if (idleEffect != null)
        {
            idleEffect.SetColor(color);

            idleEffect.Play(null);
        }
    }

    public void PlayUseEffect(BaseHold bh, string fxName)
    {
        if (bodyAnimator != null)
        {
            bodyAnimator.StopAndPlay(usingAnimationClip, () => {
                bodyAnimator.Stop();
                animationBody.gameObject.transform.localScale = initScale;
                animationBody.gameObject.transform.localPosition = initPos;
            }, Time.deltaTime);
        }

        // The callback tints the spawned effect with the color chosen in SetHoleAppearence, so it
        // stays white until that has run.
        bh.PlayMomoEffect(fxName, (fx) =>
        {
            fx.SetColor(effectColor);
        });
    }


    public void DestroyHole()
    {
    }

    public void SetHoleAppearence(Transform parent, int holeIndex, bool IsExit)
    {
        this.transform.parent = parent;
        this.transform.localPosition = Vector3.zero;

        // Example: holeIndex 0 fills the sprite format with 1, while SetEffectColor still reads
        // effectColorList[0].
        int holeIndex1BasedIndex = holeIndex + 1;

        if (sprite_hole != null)
        {
            string holeSpriteName = string.Format(Momo.SpriteNames.Block.HoleNameFormat, holeIndex1BasedIndex);            

            sprite_hole.SetSprite(holeSpriteName);
            sprite_hole.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.Block_Hole;
        }

        SetEffectColor(holeIndex);

        PlayIdleEffect(effectColor);
    }

    void SetEffectColor(int index)
    {
        // Example: with three colors, index 3 fails the check and gets white.
        if (effectColorList.Count > index)
        {
            effectColor = effectColorList[index];
        }
        else
        {
            effectColor = whiteColor;
        }
    }

    public void AddDrawingOrder(int order)
    {
        if (sprite_hole != null)
        {
            // Adds to the current order, so repeated calls stack until RevertSpriteSortingOrders.
            sprite_hole.SortingOrder = sprite_hole.SortingOrder + order;
        }
    }

    public void RevertSpriteSortingOrders()
    {
        if (sprite_hole != null)
        {
            sprite_hole.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.Block_Hole;
        }
    }
}
