/*
 * The icon shown on a generator hold. SetBlockIcon parents it at the hold's origin, sets the base
 * sorting orders and picks an icon for the given entrance state. It remembers that state and
 * starts an idle effect. AddDrawingOrder shifts both sprites by an offset, filtered by state name.
 * RevertSpriteSortingOrders puts the base orders back. PlayUseEffect plays the use clip and then
 * restores the body's rest transform, and it also plays a use effect on the given hold.
 */
using Momo;
using UnityEngine;

public class Block_Generator : MonoBehaviour
{
    /// <summary>
    /// Compared by name in AddDrawingOrder to decide whether an offset applies to this icon.
    /// </summary>
    BaseHoldState generatorState;

    [SerializeField]
    protected Animation animationBody;
    public string usingAnimationClip;

    public tk2dSprite sprite_bg;
    public tk2dSprite sprite_Icon;

    public GameObject idleEffectPrefab;
    MomoEffectBase idleEffect;

    protected DorroRa.InGame.PlayAnimation bodyAnimator;

    /// <summary>
    /// The rest pose the animated body is reset to after each use clip.
    /// </summary>
    Vector3 initScale = Vector3.one;
    Vector3 initPos = Vector3.zero;

    // Use this for initialization
    void Awake ()
    {
        bodyAnimator = new DorroRa.InGame.PlayAnimation(animationBody);
    }

    void PlayIdleEffect()
    {
        // The idle effect is created only once and then replayed on later calls.
        if (idleEffect == null && idleEffectPrefab != null)
        {
            GameObject eff = Instantiate(idleEffectPrefab, transform) as GameObject;

            idleEffect = eff.GetComponent<MomoEffectBase>();
        }

        if (idleEffect != null)
        {
            idleEffect.Play(null);
        }
    }

    public void PlayUseEffect(BaseHold bh)
    {
        if (bodyAnimator != null)
        {
            // When the clip ends the animator is stopped and the body goes back to scale one and
            // position zero, so the next use starts from the rest pose.
            bodyAnimator.StopAndPlay(usingAnimationClip, () => {
                bodyAnimator.Stop();
                animationBody.gameObject.transform.localScale = initScale;
                animationBody.gameObject.transform.localPosition = initPos;
            }, Time.deltaTime);
        }

        bh.PlayMomoEffect(Momo.PrefabNames.Effect.eff_generator_use, null);
    }


    public void SetBlockIcon(Transform parent, BaseHoldState state)
    {
        if (sprite_bg != null)
        {
            sprite_bg.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.Block_Generator_BG;
        }

        if (sprite_Icon != null)
        {
            sprite_Icon.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.Block_Generator_Item;
        }

        this.transform.parent = parent;
        this.transform.localPosition = Vector3.zero;

        generatorState = state;
        string spriteName = string.Empty;

        // Only the four entrance states choose an icon; any other state leaves spriteName as it
        // was first set.
        switch (state)
        {
            case BaseHoldState.BombEntrance:
                spriteName = Momo.SpriteNames.Valve.ValveIcon_Bomb;
                break;
            case BaseHoldState.BaramEntrance:
                spriteName = Momo.SpriteNames.Valve.ValveIcon_Fan;
                break;
            case BaseHoldState.ChameleonEntrance:
                spriteName = Momo.SpriteNames.Valve.ValveIcon_Chameleon;
                break;
            case BaseHoldState.MisteryEntrance:
                spriteName = Momo.SpriteNames.Valve.ValveIcon_GiftBox;
                break;
        }

        sprite_Icon.SetSprite(spriteName);

        PlayIdleEffect();
    }

    public bool AddDrawingOrder(int order, string state)
    {
        // Example: a state of "BombEntrance" on a BombEntrance generator passes, and so does a
        // null or empty state. A mismatching name returns false and leaves the orders as they
        // were.
        if (!state.IsNullOrEmpty() && state.CompareTo(generatorState.ToString()) != 0)
            return false;

        if (sprite_bg != null)
        {
            // The offset adds to the current order, so repeated calls stack until
            // RevertSpriteSortingOrders resets them.
            sprite_bg.SortingOrder = sprite_bg.SortingOrder + order;
        }

        if (sprite_Icon != null)
        {
            sprite_Icon.SortingOrder = sprite_Icon.SortingOrder + order;
        }

        return true;
    }

    public void RevertSpriteSortingOrders()
    {
        if (sprite_bg != null)
        {
            sprite_bg.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.Block_Generator_BG;
        }

        if (sprite_Icon != null)
        {
            sprite_Icon.SortingOrder = Momo.ConstantValues.SpriteSortingOrder.Block.Block_Generator_Item;
        }
    }
}
