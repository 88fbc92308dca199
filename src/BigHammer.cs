/*
 * A gauge object cleared by filling an integer gauge up to MAX_GAUGE. Each damaging hit adds
 * _maxDamage, capped at the maximum, and refreshes the progress bar. Reaching the cap calls
 * AnimClear and makes CheckClear true, and GetAchivedRatio turns the gauge into a 0 to 1 ratio.
 */
using UnityEngine;

public class BigHammer : MultiBaseObject
{
    public const float MAX_GAUGE = 5.0f;
    [SerializeField]
    GameObject _hammer;

    int _curgauge;

    public override void Init(Stage s, BaseHold b, bool isBisym = false)
    {
        base.Init(s, b, isBisym);
        _hammer.SetActive(true);
        _curgauge = 0;
        UpdateProgressBar();
    }

    public override void OnDestroy()
    {
        _hammer     = null;
        base.OnDestroy();
    }

    public override float GetAchivedRatio()
    {
        float result = Mathf.Clamp01(_curgauge / MAX_GAUGE);
        return result;
    }

    public override void TakeDamage()
    {
        if (_damaged && _curgauge < MAX_GAUGE)
        {
            int damage  = _maxDamage;
            // Example: with a gauge of 4 and _maxDamage of 3, min(7, 5) leaves the gauge at
            // exactly 5, which the check below then treats as clear.
            _curgauge   = Mathf.Min(_curgauge + damage, (int)MAX_GAUGE);
            UpdateProgressBar();

            if (_curgauge == MAX_GAUGE)
                this.AnimClear();
        }

        base.TakeDamage();
    }

    public override void AnimClear()
    {
    }

    public override bool CheckClear()
    {
        if (_curgauge >= MAX_GAUGE)
            return true;

        return false;
    }

    public override void TakeMultiDamage(int damage)
    {
        // Multi-hit damage goes down the same path as single-hit damage.
        this.TakeSingleDamage(damage);
    }
}
