/*
 * Drives a piece bound to one BaseHold through two timed visual sequences. The hint sequence
 * highlights the hold, pops in a tube sprite, flips it and an effect sprite, fades both out, and
 * then invokes a callback. The eat sequence pops in a second tube and effect and gathers the bound
 * hold and its neighbours. Holds that are pared or already damaged are queued for ParePeripheral,
 * and non-cupcake jewels are detached and queued for Unload; both queues are processed after the
 * flip animation. SetInfo must run first, since both coroutines dereference _basehold. The eat
 * sequence keeps Jewel.readyCount raised for its whole run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bujang : MonoBehaviour
{
    [SerializeField]
    BaseHold _basehold = null;
    [SerializeField]
    tk2dSprite _tubeOnHint = null;
    [SerializeField]
    tk2dSprite _tubeOnEat = null;
    [SerializeField]
    tk2dSprite _effectOnEat = null;
    [SerializeField]
    tk2dSprite _effectOnHint = null;
    [SerializeField]
    tk2dSpriteAnimator _tubeAnimator = null;

    /// <summary>
    /// SetInfo writes this field directly, bypassing the 0..10 clamp of the leftTurn property.
    /// </summary>
    int _leftTurn = 0;
    /// <summary>
    /// One cached yield instruction, reused for every half-second pause in both sequences.
    /// </summary>
    WaitForSeconds _waitSecsOnTubeShow = new WaitForSeconds(0.5f);
    WaitForSeconds _waitSecsOnFlipHintEffect = new WaitForSeconds(0.1f);

    public int leftTurn
    {
        get { return _leftTurn; }
        // Clamps to 0..10, so RemoveTurn at 0 leaves 0 rather than -1.
        set { _leftTurn = Mathf.Clamp(value, 0, 10); }
    }

    /// <summary>
    /// A null hold or a turn count of 0 or less is logged and rejected, leaving both fields
    /// unchanged.
    /// </summary>
    public void SetInfo(BaseHold basehold, int leftTurn)
    {
        if (basehold == null)
        {
            Logger.Log("Bujang : BaseHold is null.");
            return;
        }
        if (leftTurn <= 0)
        {
            Logger.Log("Bujang : Please set left turn more than 0.");
            return;
        }
        _leftTurn = leftTurn;
        _basehold = basehold;
    }

    /// <summary>
    /// next runs only when the sequence ends, about two seconds later (0.5 + 10 × 0.1 + 0.5), not
    /// when this method returns.
    /// </summary>
    public void BujangTarget(Action next)
    {
        StartCoroutine(_targetting(next));
    }

    public void RemoveTurn()
    {
        leftTurn -= 1;
    }

    public void DevourNeighbor()
    {
        StartCoroutine(_devourNeighbor());
    }

    IEnumerator _targetting(Action next)
    {
        _basehold.highlighted = true;
        _tubeOnHint.gameObject.SetActive(true);
        _tubeOnHint.SetAlpha(1f);
        // Starts near zero so the ease-back tween grows the tube to full size over 0.5 s.
        _tubeOnHint.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        UnityExtension.ScaleToOneWithEaseBackTween(_tubeOnHint.gameObject, 0.5f);
        yield return _waitSecsOnTubeShow;

        _effectOnHint.gameObject.SetActive(true);
        tk2dExtension.FadeIn(_effectOnHint, 0.2f, 1f);
        // Ten 0.1 s steps: the effect flips on every step, while the tube mirrors its x offset and
        // flips only on odd steps. It therefore swaps sides five times and ends on the side
        // opposite to where it started.
        for (int i = 0; i < 10; i++)
        {
            if (i % 2 > 0)
            {
                Vector3 pos = _tubeOnHint.transform.localPosition;
                pos.x = -pos.x;
                _tubeOnHint.transform.localPosition = pos;
                _tubeOnHint.FlipX = !_tubeOnHint.FlipX;
            }
            _effectOnHint.FlipX = !_effectOnHint.FlipX;
            yield return _waitSecsOnFlipHintEffect;
        }

        tk2dExtension.FadeOut(_tubeOnHint, 0.5f);
        tk2dExtension.FadeOut(_effectOnHint, 0.5f);
        yield return _waitSecsOnTubeShow;

        _effectOnHint.gameObject.SetActive(false);
        _tubeOnHint.gameObject.SetActive(false);
        _basehold.highlighted = false;

        // With a null callback the sequence simply ends with the highlight off.
        if (next != null)
        {
            next();
        }
    }

    IEnumerator _devourNeighbor()
    {
        // Raised for the whole eat sequence and lowered only at its last step.
        Jewel.readyCount += 1;
        _tubeOnEat.gameObject.SetActive(true);
        _tubeOnEat.SetAlpha(1f);
        _tubeOnEat.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        UnityExtension.ScaleToOneWithEaseBackTween(_tubeOnEat.gameObject, 0.5f);
        yield return _waitSecsOnTubeShow;

        _effectOnEat.gameObject.SetActive(true);
        tk2dExtension.FadeIn(_effectOnEat, 0.2f, 1f);
        yield return _waitSecsOnTubeShow;

        BaseHold[] neighbors = _basehold.CollectNeighbors();
        List<Jewel> lstJewel = new List<Jewel>();
        List<BaseHold> lstBaseHold = new List<BaseHold>();

        // The bound hold is treated like a neighbour: a pared or damaged hold is queued for
        // paring, otherwise a non-cupcake jewel is queued for unloading.
        if (_basehold != null)
        {
            if (_basehold.IsPared || _basehold.IsAlreadyDamaged())
            {
                lstBaseHold.Add(_basehold);
            }
            else if (_basehold.jewel && !_basehold.jewel.IsCupCake)
            {
                // The jewel is detached from the hold now but unloaded only after the ten flip
                // steps below.
                lstJewel.Add(_basehold.jewel);
                _basehold.ClearJewel();
            }
        }

        foreach (BaseHold neighbor in neighbors)
        {
            // Null entries in the neighbour array are skipped.
            if (neighbor != null)
            {
                if (neighbor.IsPared || neighbor.IsAlreadyDamaged())
                {
                    lstBaseHold.Add(neighbor);
                }
                else if (neighbor.HasJewel() && !neighbor.jewel.IsCupCake)
                {
                    lstJewel.Add(neighbor.jewel);
                    neighbor.ClearJewel();
                }
            }
        }

        // The collected jewels and holds are processed about two seconds into the sequence (0.5 +
        // 0.5 + 10 × 0.1).
        _tubeAnimator.Play();
        for (int i = 0; i < 10; i++)
        {
            _effectOnEat.FlipX = !_effectOnEat.FlipX;
            yield return _waitSecsOnFlipHintEffect;
        }

        // Unloading and paring wait until the animation has played; the lists are local, so
        // clearing them only drops references.
        foreach (Jewel jewel in lstJewel)
        {
            jewel.Unload();
        }
        lstJewel.Clear();

        foreach (BaseHold basehold in lstBaseHold)
        {
            basehold.ParePeripheral();
        }
        lstBaseHold.Clear();

        tk2dExtension.FadeOut(_tubeOnEat, 0.5f);
        tk2dExtension.FadeOut(_effectOnEat, 0.5f);
        yield return _waitSecsOnTubeShow;

        _effectOnEat.gameObject.SetActive(false);
        _tubeOnEat.gameObject.SetActive(false);
        Jewel.readyCount -= 1;
    }
}
