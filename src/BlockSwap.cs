/*
 * Describes a block-swap mission as a list of sets, each holding a required count and a group of
 * hyper categories. Record takes the two categories involved in a swap and lowers the count of
 * each set with a nonzero count whose categories are all covered by the pair. IsAchieved passes
 * once no set has a positive count. Read and Write convert sets to and from lists of dictionaries
 * keyed categories and count.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Momo;
using UnityEngine;

public class BlockSwap : Mission
{
    /// <summary>
    /// Serializable so the sets held in _sets can be edited in the Unity inspector.
    /// </summary>
    [Serializable]
    public class Set {
        public int count;
        public List<HyperCategory> categories = new List<HyperCategory>();
    }

    [SerializeField]
    List<Set> _sets;

    void Awake() {
    }

    public override bool Achieve(int category, int count)
    {
        return false;
    }

    void Start () {

    }

    public List<Set> sets {
        get {
            return _sets;
        }

        private set {
           _sets = value;
        }
    }

    public override bool IsAchieved(StageControl control) {
        if (!base.IsAchieved(control))
            return false;

        foreach (var set in sets)
            if (set.count > 0)
                return false;

        return true;
    }

    public override void SetUI() {
        ScorePack.instance.SetGrade(_scoreboard.gradePointOne, _scoreboard.gradePointTwo, _scoreboard.gradePointThree);
    }

    public override void UpdateUI () {

	}

    public override void Read(ICollection collection) {
        var swapObjective = collection as List<object>;
        sets = new List<Set>();
        foreach (Dictionary<string, object> objInfo in swapObjective) {
            var types = (List<object>)objInfo["categories"];

            var set = new Set();

            foreach (var i in types) {
                // Each category string is parsed by name into a HyperCategory.
                set.categories.Add((HyperCategory)EnumHelper.Parse(typeof(HyperCategory), (string)i));
            }

            // count arrives boxed as long and is unboxed as long before narrowing to int.
            set.count = (int)(long)objInfo["count"];
            sets.Add(set);
        }
        // Runs InitializeUi through Unity's Invoke with zero delay rather than calling it inside
        // Read.
        Invoke(nameof(InitializeUi), 0);
    }

    public override object Write() {
        var swapObjective = new List<object>();
        foreach (var set in sets) {
            var objInfo = new Dictionary<string, object>();
            var list = new List<object>();
            foreach (var item in set.categories) {
                list.Add(item);
            }
            objInfo["categories"] = list;
            objInfo["count"] = set.count;
            swapObjective.Add(objInfo);
        }
        return swapObjective;
    }

    internal void Record(HyperCategory lhs, HyperCategory rhs) {
        var sets = this.sets;
        for (int i = 0; i < sets.Count; ++i) {
            // Works on a copy, so removing covered categories leaves the set unchanged.
            var unsprungCategories = new List<HyperCategory>(sets[i].categories);
            if (sets[i].count == 0) continue;
            {
                for (int j = 0; j < unsprungCategories.Count; ++j) {
                    // A category is covered when it shares a flag with lhs or, failing that, with
                    // rhs; RemoveAt followed by j-- keeps the index on the element that shifted
                    // into place. Example: categories [A, B] with lhs A and rhs B removes both.
                    if ((unsprungCategories[j] & lhs) != HyperCategory.Normal) {
                        unsprungCategories.RemoveAt(j--);
                    }
                    else if ((unsprungCategories[j] & rhs) != HyperCategory.Normal) {
                        unsprungCategories.RemoveAt(j--);
                    }
                }
            }
            // One swap covering every category of the set counts as one completion.
            if (unsprungCategories.Count == 0) {
                --sets[i].count;
            }
        }
    }

    void InitializeUi () {
	}
}
