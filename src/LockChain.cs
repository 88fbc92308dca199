/*
 * Chain links drawn between lock pieces across six neighbor directions. OnGameStart hides all
 * connectors, then shows one toward each neighbor holding a Lock or LockChain unless that
 * neighbor's chain already shows the facing connector, and chooses the center sprite and rotation.
 * Break swaps the center and visible connectors to broken sprites. After 0.2 seconds it removes
 * the chain, clears the hold's fixture state and asks the hold to break neighboring chains.
 * Breaker is a stage passive that breaks neighbor chains once when constructed.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Momo;

public class LockChain : StageObjectAttachment
{
    #region Member Variables

    [SerializeField]
    private tk2dSprite _center = null;

    public tk2dSprite Top;

    public tk2dSprite Bottom;

    public tk2dSprite LeftTop;

    public tk2dSprite RightTop;

    public tk2dSprite LeftBottom;

    public tk2dSprite RightBottom;

    #endregion

    #region Public Methods

    /// <summary>
    /// 잠금 체인을 부순다.
    /// </summary>
    public void Break()
    {
        // Returns early once the chain has been removed from the hold, which happens only after
        // the 0.2-second delay below.
        if (!this._linkedBaseHold.ContainObject(PrefabNames.LockChain))
        {
            return;
        }
        AudioController.Play(AudioNames.InGame.BreakLockChain);
        // Only the vertical and central center sprites have broken variants; any other center
        // sprite stays unchanged.
        if (this._center.GetSpriteName() == SpriteNames.Block.VerticalLockChain)
        {
            this._center.SetSprite(SpriteNames.Block.VerticalLockChainBreak);
        }
        else if(this._center.GetSpriteName() == SpriteNames.Block.CenteralLockChain)
        {
            this._center.SetSprite(SpriteNames.Block.CenteralLockChainBreak);
        }
        
        // Only connectors made active in OnGameStart switch to the broken sprite.
        if (this.Top.gameObject.activeSelf)
        {
            this.Top.SetSprite(SpriteNames.Block.LockChainConnectorBreak);
        }
        if (this.Bottom.gameObject.activeSelf)
        {
            this.Bottom.SetSprite(SpriteNames.Block.LockChainConnectorBreak);
        }
        if (this.LeftTop.gameObject.activeSelf)
        {
            this.LeftTop.SetSprite(SpriteNames.Block.LockChainConnectorBreak);
        }
        if (this.RightTop.gameObject.activeSelf)
        {
            this.RightTop.SetSprite(SpriteNames.Block.LockChainConnectorBreak);
        }
        if (this.LeftBottom.gameObject.activeSelf)
        {
            this.LeftBottom.SetSprite(SpriteNames.Block.LockChainConnectorBreak);
        }
        if (this.RightBottom.gameObject.activeSelf)
        {
            this.RightBottom.SetSprite(SpriteNames.Block.LockChainConnectorBreak);
        }
 
        // 체인 끊어짐 처그
        DelegationWorker.DriveCoroutineWaitForSeconds(0.2f, () =>
        {
            this._linkedStageObject.RemoveObject(PrefabNames.LockChain);
            this._linkedBaseHold.RemoveFixtureState();
            this._linkedBaseHold.BreakNeighborLockChains();
        });
    }

    public override void OnGameStart()
    {
        this.Top.gameObject.SetActive(false);
        this.Bottom.gameObject.SetActive(false);
        this.LeftTop.gameObject.SetActive(false);
        this.RightTop.gameObject.SetActive(false);
        this.LeftBottom.gameObject.SetActive(false);
        this.RightBottom.gameObject.SetActive(false);

        bool vertical = false;
        bool horizontal = false;

        foreach (LPDirection block in Enum.GetValues(typeof(LPDirection)))
        {
            // A direction adds nothing if it has no neighbor, if the neighbor has no attachment,
            // or if the neighbor holds neither a Lock nor a LockChain.
            BaseHold neighbor = this._linkedBaseHold.GetDirection(block);
            if (null == neighbor || !neighbor.HasAttachment)
            {
                continue;
            }

            if (!neighbor.ContainObject(PrefabNames.Lock)
                && !neighbor.ContainObject(PrefabNames.LockChain))
            {
                continue;
            }

            // A neighbor holding only a Lock leaves lockChain null, so a connector is always drawn
            // toward a lock.
            LockChain lockChain = null;
            if (neighbor.ContainObject(PrefabNames.LockChain))
            {
                lockChain = neighbor.GetObject<LockChain>(PrefabNames.LockChain);
            }

            // North and South mark the vertical axis and the four diagonals mark the horizontal
            // one.
            switch(block)
            {
                case LPDirection.North:
                    vertical = true;
                    // This skip keeps each link drawn once: if the northern chain already shows
                    // its Bottom connector, this chain leaves Top hidden, so whichever chain runs
                    // OnGameStart first draws the shared link.
                    if(null == lockChain || !lockChain.Bottom.gameObject.activeSelf)
                    {
                        this.Top.gameObject.SetActive(true);
                        this.Top.SetSprite(SpriteNames.Block.LockChainConnector);
                    }
                    break;
                case LPDirection.NorthWest:
                    horizontal = true;
                    if (null == lockChain || !lockChain.RightBottom.gameObject.activeSelf)
                    {
                        this.LeftTop.gameObject.SetActive(true);
                        this.LeftTop.SetSprite(SpriteNames.Block.LockChainConnector);
                    }
                    break;
                case LPDirection.NorthEast:
                    horizontal = true;
                    if (null == lockChain || !lockChain.LeftBottom.gameObject.activeSelf)
                    {
                        this.RightTop.gameObject.SetActive(true);
                        this.RightTop.SetSprite(SpriteNames.Block.LockChainConnector);
                    }
                    break;
                case LPDirection.South:
                    vertical = true;
                    if (null == lockChain || !lockChain.Top.gameObject.activeSelf)
                    {
                        this.Bottom.gameObject.SetActive(true);
                        this.Bottom.SetSprite(SpriteNames.Block.LockChainConnector);
                    }
                    break;
                case LPDirection.SouthWest:
                    horizontal = true;
                    if (null == lockChain || !lockChain.RightTop.gameObject.activeSelf)
                    {
                        this.LeftBottom.gameObject.SetActive(true);
                        this.LeftBottom.SetSprite(SpriteNames.Block.LockChainConnector);
                    }
                    break;
                case LPDirection.SouthEast:
                    horizontal = true;
                    if (null == lockChain || !lockChain.LeftTop.gameObject.activeSelf)
                    {
                        this.RightBottom.gameObject.SetActive(true);
                        this.RightBottom.SetSprite(SpriteNames.Block.LockChainConnector);
                    }
                    break;
            }

            // This runs inside the loop. Once both axes are seen, the center becomes the central
            // sprite and later directions are still checked. Until a qualifying
            // neighbour is found, the center keeps its prefab sprite.
            this._center.gameObject.transform.localRotation = Quaternion.identity;
            // Example: neighbors only at North and South give an unrotated vertical center,
            // neighbors only on diagonals give it rotated 90 degrees, and North plus NorthEast
            // give the central sprite.
            if (vertical && horizontal)
            {
                this._center.SetSprite(SpriteNames.Block.CenteralLockChain);
                continue;
            }

            this._center.SetSprite(SpriteNames.Block.VerticalLockChain);
            if (horizontal)
            {
                this._center.gameObject.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
            }
        }
    }

    #endregion

    /// <summary>
    /// 잠금 체인의 파괴와 관련한 대미지 패시브를 관리하고 처리하는 역할
    /// </summary>
    public class Breaker : Stage.IPassive
    {
        /// <summary>
        /// All work happens in the constructor. It breaks each neighboring chain, removes the
        /// passive from the stage, then adds a Fall event at the front unless one exists. With no
        /// neighbors, it removes itself without adding a Fall.
        /// </summary>
        public Breaker(Stage stage, BaseHold target)
        {
            BaseHold[] neighbors = target.CollectNeighbors();
            if (neighbors.IsNullOrEmpty())
            {
                stage.Remove(this);
                return;
            }

            foreach (BaseHold neighbor in neighbors)
            {
                if (null != neighbor
                    && neighbor.ContainObject(PrefabNames.LockChain))
                {
                    LockChain neighborLockChain = neighbor.GetObject<LockChain>(PrefabNames.LockChain);
                    if (null != neighborLockChain)
                    {
                        neighborLockChain.Break();
                    }
                }
            }

            stage.Remove(this);
            if (!stage.HasEvent(typeof(Stage.Fall)))
            {
                stage.AddFirst(new Stage.Fall(stage, false));
            }
        }

        public override bool HoldStageUpdate()
        {
            return true;
        }
    }
}
