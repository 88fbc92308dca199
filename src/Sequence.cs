/*
 * Linked list of jewels forming a match sequence, with a joint jewel, a hyper category and a
 * merged flag. When no joint is set, the joint read picks the jewel with the latest landingTime
 * and caches it; Remove and Clear reset this cached state. Merge absorbs another sequence's jewels
 * and upgrades the category. MakeHyper hyperizes the joint, or the first jewel that is neither
 * hyper nor mystery when the joint is one of those. The hyperCategory getter turns a plain Four
 * into a directional variant from the joint's move direction.
 */
using System.Collections.Generic;
using System.Linq;
using Momo;
using UnityEngine;

public class Sequence : LinkedList<Jewel>
{
    /// <summary>
    /// Cached joint; null means it is picked again on the next read.
    /// </summary>
    private Jewel _joint;
    private HyperCategory _hyperCategory;
    private bool _merged;

    public Sequence(HyperCategory c, Jewel j)
    {
        hyperCategory = c;
        joint = j;
    }

    public Sequence()
    {
        ;
    }

    public Jewel joint
    {
        get
        {
            // A joint set by the constructor or Merge is returned as it is. Otherwise the scan
            // keeps the earlier jewel on ties, since only a strictly later landingTime replaces
            // it. An empty list yields null, so every read scans again.
            if(_joint)
                return _joint;

            Jewel latestOne = null;

            using(var i = GetEnumerator())
                if(i.MoveNext())
                {
                    latestOne = i.Current;

                    while(i.MoveNext())
                        if(latestOne.landingTime < i.Current.landingTime)
                            latestOne = i.Current;
                }

            _joint = latestOne;
            return latestOne;
        }
        private set
        {
            _joint = value;
        }
    }

    public bool IsContainsHyper
    {
        get
        {
            Jewel j;
            using(var i = GetEnumerator())
                while(i.MoveNext())
                {
                    j = i.Current;
                    if(j.IsHyper)
                        return true;
                }
            return false;
        }
    }

    public Vector3 CenterPoint
    {
        get
        {
            var center = Vector3.zero;
            Jewel j;
            using(var i = GetEnumerator())
                while(i.MoveNext())
                {
                    j = i.Current;
                    center += j.transform.position;
                }
            // Average of the jewel positions; an empty sequence divides zero by zero, giving NaN
            // components.
            center /= Count;
            return center;
        }
    }

    public Category category
    {
        // An empty sequence throws here, since First is null.
        get { return First.Value.category; }
    }

    public BaseHold[] blocks
    {
        get
        {
            var arr = new List<BaseHold>();
            Jewel j;
            using(var i = GetEnumerator())
                while(i.MoveNext())
                {
                    j = i.Current;
                    // One entry per jewel, in list order.
                    arr.Add(j.basehold);
                }
            return arr.ToArray();
        }
    }

    public void Remove(Jewel j)
    {
        // Removing the joint also drops merged and sets the category back to Normal. This method
        // hides the base Remove, so a removal through a LinkedList<Jewel> reference skips this
        // reset.
        if(joint == j)
        {
            _joint = null;
            merged = false;
            hyperCategory = HyperCategory.Normal;
        }
        base.Remove(j);
    }

    /// <summary>
    /// 시퀀스 합치기
    /// </summary>
    /// <param name="j">조각</param>
    /// <param name="sequence">시퀀스</param>
    public void Merge(Jewel j, Sequence sequence)
    {
        joint = j;
        merged = true;

        if(hyperCategory != HyperCategory.I && hyperCategory != HyperCategory.P)
            hyperCategory = HyperCategory.BoomBall;

        // Only jewels not yet present are appended, so shared jewels appear once; Contains is a
        // linear scan per jewel.
        using(var i = sequence.GetEnumerator())
            while(i.MoveNext())
                if(!Contains(i.Current))
                    AddLast(i.Current);

        merged = true;
    }

    private bool IsTerminal(Jewel j)
    {
        // Throws on an empty sequence, since First and Last are null.
        return First.Value == j || Last.Value == j;
    }

    private Jewel _findHyperizeTarget()
    {
        if(hyperCategory != HyperCategory.Normal)
        {
            // The local starts as the joint. If the joint is hyper or mystery, it moves to the
            // first jewel that is neither. The result is null for a Normal category, an empty
            // sequence, or a sequence where every jewel is hyper or mystery.
            var joint = this.joint;
            var onlyHyper = joint != null && (joint.IsHyper || joint.IsMistery);

            if(onlyHyper)
                using(var e = GetEnumerator())
                    while(e.MoveNext())
                    {
                        joint = e.Current;

                        if(!joint.IsHyper && !joint.IsMistery)
                        {
                            onlyHyper = false;
                            break;
                        }
                    }

            if(joint && !onlyHyper)
                return joint;
        }

        return null;
    }

    public Jewel MakeHyper(System.Action<Category> onBeforeHyperize = null)
    {
        var hyperizeTarget = _findHyperizeTarget();

        if(hyperizeTarget == null)
            return null;

        // The callback receives the target's category before Hyperize runs.
        if(onBeforeHyperize != null)
            onBeforeHyperize(hyperizeTarget.category);
        hyperizeTarget.Hyperize(this);

        return hyperizeTarget;
    }

    public HyperCategory hyperCategory
    {
        get
        {
            // Only exactly four jewels trigger this, and the result overwrites the stored value,
            // so it stays after the count changes. Example: a joint moving NorthEast turns Four
            // into FourAsc. Any other direction gives FourVrt.
            if(_hyperCategory == HyperCategory.Four && Count == 4)
            {
                switch(joint.moveDirection)
                {
                    case LPDirection.North:
                    case LPDirection.South:
                        _hyperCategory = HyperCategory.FourVrt;
                        break;

                    case LPDirection.NorthEast:
                    case LPDirection.SouthWest:
                        _hyperCategory = HyperCategory.FourAsc;
                        break;

                    case LPDirection.NorthWest:
                    case LPDirection.SouthEast:
                        _hyperCategory = HyperCategory.FourDsc;
                        break;

                    default:
                        _hyperCategory = HyperCategory.FourVrt;
                        break;
                }
            }
            return _hyperCategory;
        }
        set
        {
            _hyperCategory = value;
        }
    }

    /// <summary>
    /// Each directional four-category maps to its pair of opposite directions. Any other value logs
    /// an error and recurses on a random pick of six. A Double pick falls into this branch again
    /// and recurses, so the call ends only once a plain variant is drawn.
    /// </summary>
    public static LPDirection[] GetDirections(HyperCategory c)
    {
        switch(c)
        {
            case HyperCategory.FourAsc:
                return new LPDirection[]
                {
                        LPDirection.NorthEast,
                        LPDirection.SouthWest,
                };

            case HyperCategory.FourDsc:
                return new LPDirection[]
                {
                        LPDirection.NorthWest,
                        LPDirection.SouthEast,
                };

            case HyperCategory.FourVrt:
                return new LPDirection[]
                {
                        LPDirection.North,
                        LPDirection.South,
                };

            default:
                Logger.LogError("invalid category : " + c);
                var categories = new HyperCategory[]
                {
                        HyperCategory.FourAsc,
                        HyperCategory.FourDsc,
                        HyperCategory.FourVrt,

                        HyperCategory.FourAscDouble,
                        HyperCategory.FourDscDouble,
                        HyperCategory.FourVrtDouble,
                };
                return GetDirections(categories[UnityEngine.Random.Range(0, categories.Length)]);
        }
    }

    public bool merged
    {
        get { return _merged; }
        private set { _merged = value; }
    }

    /// <summary>
    /// Because this hides LinkedList.Clear with new, a call through a LinkedList&lt;Jewel&gt;
    /// reference empties the list but leaves the joint, merged flag and category as they were.
    /// </summary>
    public new void Clear()
    {
        base.Clear();
        _joint = null;
        _merged = false;
        _hyperCategory = HyperCategory.Normal;
    }
}
