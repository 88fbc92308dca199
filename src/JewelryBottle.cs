/*
 * A bottle fixture with a durability of three that scatters up to three jewelry pieces onto nearby
 * holds when it breaks. Each reduction plays a sound and a break effect. At zero, the bottle
 * collects candidate holds into a main list and a low-priority list passed by reference. It equips
 * jewelry state on random picks, queues them and starts JewelryFlyTo, which launches one piece per
 * interval. A delayed callback clears the in-progress flag and removes the bottle at zero.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Momo;
using static Momo.ConstantValues;


public class JewelryBottle : StageObjectAttachment_Fixture
{
    #region Member Variables

    /// <summary>
    /// Target number of pieces; fewer are created when both candidate lists together hold fewer
    /// than three.
    /// </summary>
    private readonly int createJewelryCount = 3;


    private List<BaseHold> jewelryList = null;
    private Queue<BaseHold> jewelryQueue = new Queue<BaseHold>();

    private List<BaseHold> lowPriorityJewelryList = new List<BaseHold>();
    
    /// <summary>
    /// Delay between launches, while each flight lasts JewelryflyTime, so flights overlap: three
    /// pieces start at 0, 0.02 and 0.04 seconds and land near 0.3, 0.32 and 0.34.
    /// </summary>
    private float createJewelryIntervalTime  = 0.02f;
    private float JewelryflyTime = 0.3f;
    #endregion
    #region Public Methods
    protected override void OnAwake()
    {
        // Member Variable Init
        MAX_DURABILITY = 3;
        this.missionIconName = string.Empty;
        this.onGetMainSpriteName = (step) =>
        {
            return string.Format(SpriteNames.Block.JewelryNameFormat, step);
        };
        this.mainSpriteSortingOrder = ConstantValues.SpriteSortingOrder.Block.Stone;
    }

    public override void OnInitialize(GameObject stageObject, Action onCreateSuccessFunc = null)
    {
        base.OnInitialize(stageObject, onCreateSuccessFunc);
        // Emptying the queue also makes any pending flight step stop, because JewelryFlyTo ends on
        // an empty queue.
        this.jewelryQueue.Clear();
        StopAllCoroutines();
    }
    #endregion
    #region Private Methods
    protected override bool OnReduceDurability()
    {
        if(base.OnReduceDurability() == true)
        {
            // durability == 1 is Bush
            if (this.durability > 0)
            {
                AudioController.Play(AudioNames.InGame.BreakBush);
            }
            else
            {
                AudioController.Play(AudioNames.InGame.BreakStone);
            }

            // common destroy
            this._linkedStageObject.CreateVertexColorAniEffect("BreakStone4"
                , Vector3.zero);
            
            if(0 == this.durability)
            {
                this._linkedBaseHold.RemoveFixtureState();
                this.jewelryQueue.Clear();
                this.jewelryList = null;
                this.lowPriorityJewelryList.Clear();
                // The filter returns false only for a hold with no fixture, not low priority,
                // holding a jewel that has not banged and whose equipment is none or one of the
                // listed kinds; every other case returns true.
                this.jewelryList = this._linkedStageObject.CollectBaseHold(ref this.lowPriorityJewelryList,
                (baseHold) => 
                {
                    // Safe chek
                    if (null == baseHold)
                    {
                        return true;
                    }
                    // Only Basic 
                    else if (FixtureCategory.None != baseHold.fixtureCategory)
                    {
                        return true;
                    }
                    else if (baseHold.LowPriority == true)
                    {
                        return true;
                    }
                    // Check Has Jewel
                    else if (false == baseHold.HasJewel())
                    {
                        return true;
                    }
                    // BangBang check
                    else if (baseHold.jewel.isAlreadyBang == true)
                    {
                        return true;
                    }

                    switch (baseHold.jewel.equipment)
                    {
                        case Equipment.None:
                        case Equipment.Hyper:
                        case Equipment.Bomb:
                        case Equipment.BombTurn:
                        case Equipment.Mistery:
                        case Equipment.Chameleon:
                            return false;
                        default:
                            return true;
                    }
                });
                var definitePopCount = this.createJewelryCount;
                if(null != this.jewelryList)
                {
                    this.jewelryList.Shuffle();
                    // Decided create count;
                    definitePopCount = Mathf.Min(this.jewelryList.Count, definitePopCount);

                    for(int i = 0; i < definitePopCount; ++i)
                    {
                        this.jewelryList[i].EquipJewelryState();
                        this.jewelryQueue.Enqueue(this.jewelryList[i]);
                    }
                }

                // Remainder for the low-priority list: with two main candidates, 3 - 2 = 1 piece
                // is drawn from it, capped by that list's size.
                definitePopCount = this.createJewelryCount - definitePopCount;
                if(definitePopCount > 0)
                {
                    definitePopCount = Mathf.Min(this.lowPriorityJewelryList.Count, definitePopCount);
                    this.lowPriorityJewelryList.Shuffle();

                    for (int i = 0; i < definitePopCount; ++i)
                    {
                        this.lowPriorityJewelryList[i].EquipJewelryState();
                        this.jewelryQueue.Enqueue(this.lowPriorityJewelryList[i]);
                    }
                }
                StopAllCoroutines();
                this.JewelryFlyTo();
                
            }
            // This delay runs after every hit, not only the last, so the in-progress flag stays
            // set for 0.25 seconds after each reduction.
            DelegationWorker.DriveCoroutineWaitForSeconds(0.25f,() =>
            {
                this._paring = false;
                if(0 == this.durability)
                {
                    this._linkedStageObject.RemoveObject(PrefabNames.JewelryBottle);
                }
            });
            return true;
        }
        return false;
    }

    /// <summary>
    /// Self-scheduling chain: each call dequeues one hold and flies a Jewelry prefab from the
    /// bottle's position to that hold. It then schedules itself after createJewelryIntervalTime,
    /// and once the queue is empty it invokes onComplete.
    /// </summary>
    void JewelryFlyTo(Action onComplete = null)
    {
        // Safe Check
        if(true == this.jewelryQueue.IsNullOrEmpty())
        {
            // Invoke
            if(null != onComplete)
            {
                onComplete();
            }
            return;
        }

        var blockBase = this.jewelryQueue.Dequeue();
        this._linkedStageObject.BlockFlyTo(this._linkedBaseHold.transform.position, blockBase.transform, PrefabNames.Jewelry, 
        this.JewelryflyTime, 
        (obj) => 
        {
            // The flying copy is put into its fly state when the spawned object carries a Jewelry
            // component.
            var jewelryComponet = obj.GetComponent<Jewelry>();
            if (null != jewelryComponet)
            {
                jewelryComponet.SetFlyTo();
            }
        }, 
        () => 
        {
                // The target hold gets its jewelry only on arrival; its jewelry state was already
                // set when it was picked.
                blockBase.EquipJewelry();
        });
        DelegationWorker.DriveCoroutineWaitForSeconds(this.createJewelryIntervalTime, 
        () => 
        {
            this.JewelryFlyTo(onComplete);
        });
    }
    #endregion
}
