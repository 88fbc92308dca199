/*
 * Base for a body spread over several board cells: it resolves damage points around its base hold,
 * mirroring east and west when the body is flipped, and equips each resolved map cell with itself.
 * Progress comes from GetAchivedRatio, which returns 0 here, and the body counts as cleared when
 * progress is exactly 0. Damage is gathered as a largest single hit and a running multi-hit sum
 * until TakeDamage resets both.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiBaseObject : MainBody
{
    [SerializeField] protected tk2dUIProgressBar progressBar;
    /// <summary>
    /// Directions relative to the base hold; GetAllBases mirrors them when isBisymmetry is set.
    /// </summary>
    [SerializeField] protected LPDirection[] damagePoints;

    protected bool _damaged = false;
    protected int _maxDamage = 0;
    protected int _accumulatedDamage = 0;

    /// <summary>
    /// Re-equips damage points so they follow the new orientation.
    /// </summary>
    public override bool isBisymmetry
    {
        set
        {
            base.isBisymmetry = value;
            SetDamagePoint();
        }
    }

    public virtual float progress
    {
        get { return progressBar.Value; }
        set { progressBar.Value = value; }
    }

    public override void OnDestroy()
    {
        progressBar = null;
        damagePoints = null;

        base.OnDestroy();
    }

    public override void Init(Stage s, BaseHold b, bool isBisym)
    {
        base.Init(s, b, isBisym);

        UpdateProgressBar();

        SetDamagePoint();
    }

    public void SetDamagePoint()
    {
        if (damagePoints != null)
        {
            List<BaseHold> bases = GetAllBases();

            foreach (BaseHold hold in bases)
            {
                if (hold != null && hold.isMap)
                {
                    hold.EquipDamagePoint(this);
                }
            }

            bases.Clear();
        }
    }

    /// <summary>
    /// Only non-null cells with isMap set are kept. Example: with isBisymmetry, NorthEast resolves
    /// to the NorthWest neighbour; directions without an east or west part are used unchanged.
    /// </summary>
    public virtual List<BaseHold> GetAllBases()
    {
        List<BaseHold>  bases = new List<BaseHold>();

        foreach (LPDirection direction in damagePoints)
        {
            BaseHold hold = null;

            if (isBisymmetry)
            {
                switch (direction)
                {
                    case LPDirection.NorthEast:
                        {
                            hold = _basehold.GetDirection(LPDirection.NorthWest); break;
                        }
                    case LPDirection.NorthWest:
                        {
                            hold = _basehold.GetDirection(LPDirection.NorthEast); break;
                        }
                    case LPDirection.SouthEast:
                        {
                            hold = _basehold.GetDirection(LPDirection.SouthWest); break;
                        }
                    case LPDirection.SouthWest:
                        {
                            hold = _basehold.GetDirection(LPDirection.SouthEast); break;
                        }
                    default:
                        {
                            hold = _basehold.GetDirection(direction); break;
                        }
                }
            }
            else
            {
                hold = _basehold.GetDirection(direction);
            }

            if (hold != null && hold.isMap)
            {
                bases.Add(hold);
            }
        }

        return bases;
    }

    public virtual float GetAchivedRatio()
    {
        return 0;
    }

    public virtual float UpdateProgressBar()
    {
        float ratio = GetAchivedRatio();
        progress = ratio;

        return ratio;
    }

    /// <summary>
    /// Clears the hit flag and both totals.
    /// </summary>
    public virtual void TakeDamage()
    {
        _damaged = false;
        _accumulatedDamage = 0;
        _maxDamage = 0;
    }

    /// <summary>
    /// Keeps only the largest single hit: 2 then 5 leaves 5.
    /// </summary>
    public virtual void TakeSingleDamage(int damage)
    {
        Logger.Log("TakeSingleDamage = " + damage);
        _damaged = true;

        _maxDamage = Mathf.Max(_maxDamage, damage);
    }

    /// <summary>
    /// Sums hits: 2 then 5 leaves 7.
    /// </summary>
    public virtual void TakeMultiDamage(int damage)
    {
        _damaged = true;
        _accumulatedDamage += damage;
    }

    public virtual void AnimClear()
    { }

    /// <summary>
    /// Exact comparison, so any small positive progress is not clear.
    /// </summary>
    public override bool CheckClear()
    {
        if (progress == 0)
        {
            return true;
        }

        return false;
    }

    public override void Highlight(bool bShow)
    {
        if (basehold)
        {
            basehold.highlighted = bShow;
        }
    }
}
