/*
 * Implements three stage-held passives that play and resolve special-block bursts. SkillRay fires
 * staggered curved rays at each target block, flashes and scales each block it hits, and records
 * the base holds it decorated; after the last ray it hands a cleanup action to the caller.
 * SpecialBlockBurst takes a pooled burst effect, marks the blocks to break, plays the effect, and
 * on its bang bursts the hyper block and then the target list. TargetBallBurst plays its effect
 * and launches one or two pooled flying blocks at targets picked by a scored sort, and a per-frame
 * coroutine removes it once every flight has reported back. Each class takes itself off the stage
 * through stage.Remove when it finishes or when it has nothing to do.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Momo;
using DorroRa.InGame;

/// <summary>
/// 기본 Stage 인스턴스
/// </summary>
public partial class Stage : MonoBehaviour
{
  /// <summary>
  /// 스킬: 레이. 무지개볼.
  /// </summary>
  private partial class SkillRay : IPassive
  {
    /// <summary>
    /// Peak scale of a struck jewel. The shock tween runs its lerp from 1 to 0, so the jewel starts
    /// at 1.5x and shrinks back to 1x.
    /// </summary>
    Vector3 blockScaleOnRayShocked = new Vector3( 1.5f, 1.5f, 1 );

    /// <summary>
    /// Minimum and maximum curve strength passed to MoveWithDrawingCurveRandomAngle for each ray's
    /// random arc.
    /// </summary>
    readonly float sineCurvePowerMin = 30f;
    readonly float sineCurvePowerMax = 60f;
    /// <summary>
    /// Stagger between ray launches. With three targets, the rays start at 0, 0.25 and 0.5 seconds.
    /// </summary>
    readonly float delaySecondsToNextRay = 0.25f;
    /// <summary>
    /// Length of the scale-and-fade tween in OnPointRayCollisionToBlock.
    /// </summary>
    readonly float timeLengthOfRayShockedBlock = 0.3f;
    /// <summary>
    /// Flight time of each ray from the start point to its block.
    /// </summary>
    readonly float shootTime = 0.35f;

    /// <summary>
    /// With no targets it logs, removes itself and returns without ever calling onComplete, so the
    /// caller must not wait on it in that case.
    /// </summary>
    public SkillRay( Stage stage, Vector3 startPoint, List<BaseHold> targetBlocks, System.Action<System.Action> onComplete )
    {
      if ( targetBlocks == null || targetBlocks.Count == 0 )
      {
        Logger.LogError( "[SkillRay]no jewels to break" );
        stage.Remove( this );
        return;
      }

      linkedStage = stage;

      int shotCount = 0;

      // 타겟방해 도우미와 무지개볼의 중첩 사용시 발생하는 버그 수정. 
      // 스테이지 진행시 idle상태의 base hold들로부터 발생하는 분진 이펙트가 감지되는 문제 발견.
      // 이를 차단하고자 ShootPointRayFromRainbowBall()에서 해제할 baseHold를 기록할 수 있도록 함수 추가.
      System.Action releaseBaseHoldAttached = null;
      // The callback runs once per ray, including rays that could not be taken from the pool and
      // report null, so the count still reaches targetBlocks.Count.
      releaseBaseHoldAttached = ShootPointRayFromRainbowBall( startPoint, targetBlocks, ( targetBlock ) =>
      {
        shotCount++;

        if ( shotCount == targetBlocks.Count )
        {
          // Pushing the counter to int.MinValue means later increments cannot equal Count again,
          // so the completion block is scheduled at most once.
          shotCount = int.MinValue;

          // Waits 0.5 s after the final shot before removing the passive and handing over cleanup.
          DelegationWorker.DriveCoroutineWaitForSeconds( 0.5f, () => {

            linkedStage.Remove( this );

            if ( onComplete != null )
            {
              // A caller that passes onComplete takes over the release action and decides when the
              // shine, pop and overlay objects are taken back. Without one they are released at
              // once.
              onComplete( releaseBaseHoldAttached );
            }
            else
            {
              releaseBaseHoldAttached();
            }

            // Puts the basic sprite back on a plain jewel, undoing the rainbow sprite set on hit.
            // This applies only to the block of the shot that finished last.
            if ( targetBlock.HasAttachment && targetBlock.HasJewel() && targetBlock.jewel.equipment == Equipment.None )
            {
              targetBlock.jewel.sprite.SetBasicBlock( targetBlock.jewel.category );
            }
          } );
        }
      } );
    }

    /// <summary>
    /// Returns true for as long as this passive stays registered.
    /// </summary>
    public override bool HoldStageUpdate()
    {
      return true;
    }

    /// <summary>
    /// Schedules one delayed ray per target. All rays share three lists of decorated base holds,
    /// and the returned action releases everything recorded in them. The lists fill up as rays
    /// land, so the action must run after the last hit, or decorations added later stay in place.
    /// </summary>
    System.Action ShootPointRayFromRainbowBall( Vector3 startPoint, List<BaseHold> targetBlocks, System.Action<BaseHold> onShooted )
    {
      // Grows by delaySecondsToNextRay per target and gives each ray its launch time.
      float delay = 0f;

      // 레이를 맞은 베이스홀드를 기록해 두었다가 나중에 일괄 회수.
      List<BaseHold> enumShiningAttachedHoldList  = new List<BaseHold>();      
      List<BaseHold> enumPopAttachedHoldList      = new List<BaseHold>();
      List<BaseHold> enumAdditiveHoldList         = new List<BaseHold>();

      //target블록에 ray쏘기
      foreach ( var targetBlock in targetBlocks )
      {
        DelegationWorker.DriveCoroutineWaitForSeconds( delay, () => {

          // 오브젝트 풀에서 가져오기.
          GameObject pointRayObject = ( GameObject )linkedStage.flyweights.Acquire( "RainbowPointRay" );

          // If the pool is empty, it still reports a null shot so the completion count keeps
          // moving.
          if ( null == pointRayObject )
          {
            onShooted( null );
            return;
          }

          linkedStage.InGameUI.TransportSkillAnimation();

          linkedStage.InGameUI.TransportSkillParticle();

          // Captured at launch. The collision effect is placed at the position the block had when
          // the ray left.
          Vector3 endPoint = targetBlock.transform.position;

          pointRayObject.transform.position = startPoint;

          // The ray is returned to the pool before the hit is handled, and onShooted runs last,
          // after the block's effects are started.
          pointRayObject.MoveWithDrawingCurveRandomAngle( targetBlock.transform.position, sineCurvePowerMin, sineCurvePowerMax, shootTime, () =>
          {
            // 오브젝트를 object풀에 반환.
            linkedStage.flyweights.Release( pointRayObject );

            OnPointRayCollisionToBlock( targetBlock, endPoint, enumPopAttachedHoldList, enumShiningAttachedHoldList, enumAdditiveHoldList );            

            onShooted( targetBlock );

          } );

        } );

        // 블록에 레이 쏘는 딜레이.
        delay += delaySecondsToNextRay;
      }

      // Runs the three clean-up passes: the shine is released through the stage and the shine
      // objects removed, then the pop objects, then the coloured overlays.
      System.Action releaseBaseHoldAttached = () =>
      {
        // 쏘았었던 모든 베이스홀드 자원 반환
        linkedStage.ReleaseShineBaseHolds( enumShiningAttachedHoldList );

        enumShiningAttachedHoldList.ForEach( baseHold => {
          // 반짝임 오브젝트 회수
          baseHold.RemoveObject( PrefabNames.RainbowShineBasehold, null );
        } );

        enumPopAttachedHoldList.ForEach( baseHold => {
          // 팝 오브젝트 회수
          baseHold.RemoveObject( PrefabNames.BoosterPop, null );
        } );

        enumAdditiveHoldList.ForEach( baseHold => {
          // 오버레이 컬러 블록을 지움
          baseHold.RemoveOverrayColoredBlock();
        } );
      };

      return releaseBaseHoldAttached;
    }

    /// <summary>
    /// Handles one hit. It plays the pop at the collision point, shines the base hold, and for a
    /// jewel block swaps in the rainbow sprite and fades an overlay sprite. Each base hold it
    /// decorates is added to the matching list so the release action can undo it.
    /// </summary>
    void OnPointRayCollisionToBlock( BaseHold targetBlock, Vector3 collisionPoint, List<BaseHold> popList, List<BaseHold> shiningList, List<BaseHold> addativeBlockSpriteList )
    {
      //타겟 블록에 팝효과.
      AudioController.Play( AudioNames.InGame.SelectedAsSkillTarget );
      tk2dSpriteAnimator _pop            = targetBlock.GetObject<tk2dSpriteAnimator>( PrefabNames.BoosterPop );
      // A base hold enters popList only when it actually has a pop animator, so the release pass
      // removes only pops that were placed.
      if ( _pop != null )
      {
        _pop.transform.position = collisionPoint;
        //차후 회수용 리스트에 추가
        popList.Add( targetBlock );
        _pop.Play();
      }
      
      //블록의 베이스홀드에 반짝임.
      linkedStage.ShineBaseHolds(targetBlock, shiningList);

      // Blocks without a jewel get only the pop and the shine.
      if ( !targetBlock.HasJewel() )
        return;

      // Only jewels with no equipment switch to the rainbow sprite. Equipped jewels keep their
      // look.
      if ( targetBlock.jewel.equipment == Equipment.None )
      {
        targetBlock.jewel.sprite.SetBasicBlockTakedRainbow( targetBlock.category );
      }

      //블록의 각 디바이스 색을 따라 반짝.
      tk2dSprite blinkSprite = targetBlock.GetOverrayColoredBlock( targetBlock.jewel.Pivot );

      // A base hold is recorded for overlay removal only if an overlay sprite was returned.
      if ( blinkSprite != null )
      {
        addativeBlockSpriteList.Add( targetBlock );

        blinkSprite.SetSpriteFromJewel( targetBlock.jewel );
      }

      // Linear tween from 1 to 0 over 0.3 s. At lerp 1 the scale is 1.5 and the overlay alpha is
      // 1. At 0.15 s the lerp is 0.5, giving scale 1.25 and alpha 0.5. The tween ends at scale 1
      // and alpha 0.
      LeanTween.value( targetBlock.jewel.sprite.gameObject, 1, 0, timeLengthOfRayShockedBlock ).setEase( LeanTweenType.linear )
        .setOnUpdate(
        ( float lerpValue ) =>
        {
          var currentScaleValue = Vector3.Lerp( Vector3.one, blockScaleOnRayShocked, lerpValue );

          targetBlock.jewel.sprite.transform.localScale = currentScaleValue;

          if ( blinkSprite != null )
          {
            blinkSprite.transform.localScale = currentScaleValue;
            blinkSprite.SetAlpha( lerpValue );
          }
        } );
    }
  }

  /// <summary>
  /// 특수한 블록(펌프, 번개 등)이 터질때 관련된 상황을 개별 구현하던 방식으로부터 벗어나기 위해 만듦.
  /// SetSpecialBlockBurst()에서 매개변수 onSetCombiJewel은 ui정렬용 외부작업이며, 매개변수 onComplete는 사용된 자원 해소용이다.
  /// </summary>
  private class SpecialBlockBurst : BurstToNotifyNeighbor
  {
    /// <summary>
    /// Comes from whether the hyper jewel's base hold has an active colour tile, and is passed to
    /// every burst so the targets are painted the same way.
    /// </summary>
    protected bool isDrawingTile;
    /// <summary>
    /// The 0.5 s default is replaced by the effect's animation length and sets how long the base
    /// hold markers stay up.
    /// </summary>
    protected float _playTime = 0.5f;
    protected SpecialBlockBurstEffect burstEffect;
    protected Queue<List<BaseHold>> specialBurstQueue = new Queue<List<BaseHold>>();
    /// <summary>
    /// Must be set before ReadyToBurstEffect runs, because that method reads it.
    /// SetSpecialBlockBurst assigns it first for that reason.
    /// </summary>
    protected Quaternion burstEffectRot;

    public SpecialBlockBurst()
    {
    }

    /// <summary>
    /// Uses identity rotation and the jewel's own hyper category.
    /// </summary>
    public SpecialBlockBurst( Stage stage, Jewel hyperJewel, BaseHold[] jewelsToBreak, bool useItem, System.Action onComplete = null)
    {
      SetSpecialBlockBurst( stage, hyperJewel, hyperJewel.hyperCategory, Quaternion.identity, jewelsToBreak, useItem, onComplete );
    }

    public override bool HoldStageUpdate()
    {
      return true;
    }

    protected void SetSpecialBlockBurst(Stage stage, Jewel hyperJewel, HyperCategory hyperCategory, BaseHold[] jewelsToBreak, bool useItem, System.Action onComplete = null, Jewel combiJewel = null, System.Action<Jewel > onSetCombiJewel = null )
    {
      SetSpecialBlockBurst( stage, hyperJewel, hyperCategory, Quaternion.identity, jewelsToBreak, useItem, onComplete, combiJewel, onSetCombiJewel );
    }

    /// <summary>
    /// The order of steps is: validate, take the effect, hide the hyper jewel, mark the blocks,
    /// notify, then play the effect. The shake, particle effects and the burst of every target
    /// happen only on the effect's bang.
    /// </summary>
    protected void SetSpecialBlockBurst(Stage stage, Jewel hyperJewel, HyperCategory hyperCategory, Quaternion rot, BaseHold[] jewelsToBreak, bool useItem, System.Action onComplete = null, Jewel combiJewel = null, System.Action<Jewel > onSetCombiJewel = null )
    {
      burstEffectRot = rot;

      // Empty input still calls onComplete before removing itself, so callers waiting on it are
      // released.
      if ( jewelsToBreak.IsNullOrEmpty() )
      {
        Logger.Log( "[SpecialBlockBurst]no jewels to break" );

        if ( onComplete != null ) onComplete();

        stage.Remove( this );
        return;
      }

      burstEffect = ReadyToBurstEffect( stage, hyperJewel );

      // A category with no effect name, or an empty pool, ends the burst here without breaking any
      // block.
      if ( null == burstEffect )
      {
        if ( onComplete != null ) onComplete();
        stage.Remove( this );
        return;
      }

      isDrawingTile = hyperJewel.basehold.IsActiveColorTile;
      _playTime = burstEffect.GetAnimationLength();

      // The combi jewel slides onto the hyper jewel's position over 0.2 s. The caller's hook then
      // runs, and the hyper jewel is hidden only after the slide.
      if ( combiJewel != null )
      {
        TweenMove( combiJewel, hyperJewel.transform.position, 0.2f, ( j ) =>
        {
          if ( onSetCombiJewel != null )
          {
            onSetCombiJewel( j );
          }

          hyperJewel.Hide( true );
        } );
      }
      else
      {
        // Without a combi jewel, a visible hyper jewel is hidden after a fixed 0.2 s.
        if ( !hyperJewel.IsHide )
        {
          DelegationWorker.DriveCoroutineWaitForSeconds( 0.2f, () => {
            hyperJewel.Hide( true );
          } );
        }
      }

      // markingHolders is reused across bursts, so it is cleared before the new targets go in.
      markingHolders.Clear();
      markingHolders.AddRange( jewelsToBreak );

      // The hyper jewel's own holder is added only if jewelsToBreak did not already include it, so
      // no holder is listed twice.
      if ( !markingHolders.Contains( hyperJewel.basehold ) )
      {
        markingHolders.Add( hyperJewel.basehold );
      }

      // C에서 C를 발동시키는 것도 막아야하므로
      if ( combiJewel != null && !markingHolders.Contains( combiJewel.basehold ) )
      {
        markingHolders.Add( combiJewel.basehold );
      }

      // Markers hide at 90% of the effect length. A 0.5 s animation hides them after 0.45 s.
      ShowBaseHoldMarker( stage, markingHolders, GetBaseHoldMarkerHideTime() );

      Notify( stage, hyperJewel, hyperCategory );

      // On the bang it shakes the stage, plays the effect's particles on the hyper base hold,
      // resets the hyper jewel to normal and then bursts the targets.
      ShowSpecialBlockBurstEffect( stage, hyperJewel, () =>
      {
        stage.Shake( GetStageShakePresetName( hyperJewel ) );

        burstEffect.PlayEffect( ( effectPrefab ) =>
        {
          hyperJewel.basehold.PlayMomoEffect( effectPrefab );
        } );

        hyperJewel.SetNormal();


        Bang( stage, hyperJewel, jewelsToBreak, useItem, onComplete );
      } );
    }

    /// <summary>
    /// Only BoomBall has a shake preset. Every other category returns null.
    /// </summary>
    protected virtual string GetStageShakePresetName( Jewel jewel )
    {
      switch ( jewel.hyperCategory )
      {
        case HyperCategory.BoomBall: return "BombBallBurst";
      }

      return null;
    }

    /// <summary>
    /// Returns whether a shock was shown. Only BoomBall has one.
    /// </summary>
    protected virtual bool ShowShockEffect( Stage stage, Jewel jewel )
    {
      switch ( jewel.hyperCategory )
      {
        case HyperCategory.BoomBall:
          stage.Shock( jewel, "BombballBurst" );
          return true;
      }

      return false;
    }

    protected virtual float GetBaseHoldMarkerHideTime()
    {
      return _playTime * 0.9f;
    }

    /// <summary>
    /// onBang runs before the effect is returned to the pool, so code inside onBang can still use
    /// burstEffect.
    /// </summary>
    protected virtual void ShowSpecialBlockBurstEffect( Stage stage, Jewel hyperJewel, Action onBang )
    {
      ShowShockEffect( stage, hyperJewel );

      burstEffect.Play( () =>
      {
        if ( onBang != null ) onBang();
        stage.flyweights.Release( burstEffect );         // 오브젝트를 object풀에 반환.
      } );
    }

    /// <summary>
    /// Bursts the hyper jewel's own base hold first and then the listed blocks. When the list
    /// finishes, the hyper jewel bangs, onComplete runs, and the passive removes itself.
    /// </summary>
    protected virtual void Bang( Stage stage, Jewel hyperJewel, BaseHold[] blocksToBurst, bool useItem, System.Action onComplete = null )
    {
      BurstTarget( stage, hyperJewel.basehold, isDrawingTile );

      BurstTargets( stage, blocksToBurst, isDrawingTile, false, () =>
      {
        hyperJewel.Bang( false );
        if ( onComplete != null ) onComplete();
        stage.Remove( this );
      }, true );
    }

    /// <summary>
    /// Only BoomBall maps to a prefab. Other categories log an error and return an empty name for
    /// the pool lookup.
    /// </summary>
    protected virtual string GetBurstEffectName( Jewel hyperJewel )
    {
      var burstObjectName = string.Empty;

      switch ( hyperJewel.hyperCategory )
      {
        case HyperCategory.BoomBall:
          burstObjectName = "BoomBallBurst";
          break;

        default:
          Logger.LogError( "[SpecialBlockBurst]Not support hyper category - " + hyperJewel.hyperCategory );
          return string.Empty;
      }

      return burstObjectName;
    }

    /// <summary>
    /// Stores the component in burstEffect as well as returning it, and sets its position, rotation
    /// and jewel category before anything plays.
    /// </summary>
    protected SpecialBlockBurstEffect ReadyToBurstEffect( Stage stage, Jewel hyperJewel )
    {
      var burstObjectName = GetBurstEffectName( hyperJewel );
      // pool에서 가져오기
      GameObject obj = ( GameObject )stage.flyweights.Acquire( burstObjectName );

      if ( null == obj )
        return null;

      burstEffect = obj.GetComponent<SpecialBlockBurstEffect>();

      // A pooled object without the component returns null, which the caller treats the same as a
      // failed acquire.
      if ( burstEffect != null )
      {
        burstEffect.SetTransform( hyperJewel.sprite.transform.position, burstEffectRot );

        burstEffect.SetJewel( hyperJewel.category, hyperJewel.hyperCategory );
      }

      return burstEffect;
    }
  }

  /// <summary>
  /// 타겟볼 폭발: 날아가는 블록을 만들어 고른 대상 블록들을 터뜨린다.
  /// </summary>
  private class TargetBallBurst : BurstToNotifyNeighbor
  {
    /// <summary>
    /// Holds one flying block for a plain target ball, or one for a combination.
    /// </summary>
    protected List<MomoEffectBase> flyingBlocks = new List<MomoEffectBase>();
    /// <summary>
    /// Chosen again for each flight in FlyToTarget, between 0.9 s and flyingTime_max.
    /// </summary>
    protected float flyingTime = 1f;                                                      // 날아가는 시간
    protected readonly float flyingTime_max = 1.1f;
    protected readonly float _playDelayTime = 0.3f;
    protected List<BaseHold> targets = new List<BaseHold>();
    /// <summary>
    /// Mission types drawn at random, one per flying block. A mission candidate that dequeues a
    /// matching type is ranked highest.
    /// </summary>
    private Queue<MissionType> randomMissionTypeList = new Queue<MissionType>();

    /// <summary>
    /// The second hyper jewel in a combination. It is moved onto the landed target and set off
    /// there.
    /// </summary>
    private Jewel combinationHyperJewel = null;
    private BaseHold combiBaseHold = null;
    private HyperCategory combiJewelHyper;
    private StringBuilder targetBallSpriteName = new StringBuilder();

    protected bool drawingTile = false;
    protected System.Action completeAction;
    protected bool isComplete = false;
    protected SpecialBlockBurstEffect burstEffect;
    private bool callEvent;

    /// <summary>
    /// 날아가는 높이
    /// </summary>
    private float flyingHeight = 500;

    /// <summary>
    /// 도착한 블록 카운트
    /// </summary>
    protected int arraivedBlockCount = 0;

    /// <summary>
    /// 폭발 이펙트 프리팹 이름.
    /// </summary>
    protected string burstPrefabName = "TargetBallBurst";

    public TargetBallBurst()
    {
    }

    /// <summary>
    /// 타겟볼 이펙트 처리 순서.
    /// 모든 날아가는 블록이 도착할 때까지 카운트를 체크하고, 완료되면 종료 처리.
    /// </summary>
    public TargetBallBurst( Stage stage, Jewel startPoint, Jewel hyperJewel, Jewel combiHyperJewel, bool useItem, System.Action onComplete )
    {
      // Kept so OnComplete can call it once every flight has reported back.
      completeAction = onComplete;
      isComplete = false;
      burstPrefabName = "TargetBallBurst";
      combinationHyperJewel = null;
      combiJewelHyper = HyperCategory.Normal;
      Category category = hyperJewel.category;
      HyperCategory hyperCategory = hyperJewel.hyperCategory;

      // A combination switches to the double prefab, hides the combi jewel, and takes its category
      // for the flying block's image.
      if ( combiHyperJewel != null && combiHyperJewel.IsHyper )
      {
        burstPrefabName = "DoubleTargetBallBurst";
        combinationHyperJewel = combiHyperJewel;
        combiBaseHold = combinationHyperJewel.basehold;

        // A damaged fixture on the combi base hold is damaged again before the jewel is hidden.
        if ( combiBaseHold.isDamagedFixture ) combiBaseHold.DamageAttachment( false, false );

        combiHyperJewel.Hide( true );
        combiBaseHold.TargetBallTargetedBlock = true;

        stage.AddDamagedBlockThisMatch( combiBaseHold.IDbyCoord );

        category = combiHyperJewel.category;
        // Four is tested before Five, so a combi that carries both flags becomes CombFT.
        combiJewelHyper = combiHyperJewel.hyperCategory;

        // 콤비캔슬에 맞춰서 category 변경.
        if ( ( combiJewelHyper & HyperCategory.Four ) == HyperCategory.Four ) hyperCategory = HyperCategory.CombFT;
        else if ( ( combiJewelHyper & HyperCategory.Five ) == HyperCategory.Five ) hyperCategory = HyperCategory.CombBT;
      }

      // The startPoint argument is replaced by the hyper jewel, so flights always start from the
      // hyper jewel's base hold.
      startPoint = hyperJewel;

      BaseHold hyperBaseHold = hyperJewel.basehold;

      // Tiles are painted if either the hyper or the combi base hold has an active colour tile.
      drawingTile = hyperBaseHold.IsActiveColorTile;

      if ( hyperBaseHold.isDamagedFixture ) { hyperBaseHold.DamageAttachment( false, false ); }
      if ( null != combiBaseHold )
      {
        drawingTile = drawingTile || combiBaseHold.IsActiveColorTile;
      }

      // Neighbours are told about the damage only when this is not item use.
      if ( !useItem )
        NotifyBlockDamagedToNeighbors( stage, startPoint.basehold, false );

      // Stays set while the effect plays and is cleared at the end of the bang callback, after the
      // flights have been launched.
      hyperBaseHold.TargetBallTargetedBlock = true;

      stage.AddDamagedBlockThisMatch( hyperBaseHold.IDbyCoord );

      // The position is captured before the jewel is hidden or unloaded, so the flying blocks
      // start where the hyper jewel stood.
      Vector3 jewelPos = startPoint.basehold.transform.position;

      Notify( stage, hyperJewel, hyperCategory );

      ShowSpecialBlockBurstEffect( stage, hyperJewel, () =>
      {
        hyperJewel.Hide( true );

        flyingBlocks.Clear();

        // A plain target ball launches two flying blocks. A combination launches one, and the
        // hyper jewel scores and bangs as a normal jewel.
        if ( null == combiHyperJewel )
        {
          flyingBlocks.Add( CreateFlyingBlock( stage, jewelPos, category ) );
          flyingBlocks.Add( CreateFlyingBlock( stage, jewelPos, category ) );
        }
        else
        {
          flyingBlocks.Add( CreateFlyingBlock( stage, jewelPos, category, combiHyperJewel ) );

          hyperJewel.SetNormal();
          hyperJewel.NormalBang( false, false );
          hyperJewel.RecordScore( Equipment.Hyper, false );
        }

        // The number of targets asked for equals the number of flying blocks. With fewer
        // candidates, later flights get a null target.
        CollectBlocksToRemove( stage, ref targets, flyingBlocks.Count );

        int idx = 0;
        foreach ( var flyingBlock in flyingBlocks )
        {
          // A null target comes from running out of targets or from a flying block that was not
          // created. FlyToTarget then reports back at once, and that still counts as an arrival.
          FlyToTarget( stage, idx < targets.Count && null != flyingBlock ? targets[idx] : null, flyingBlock, ( target ) =>
          {
            if ( null != flyingBlock ) flyingBlock.Stop();

            // In a combination, the combi jewel leaves its old base hold, is mapped onto the
            // landed target and fires its own hyper burst there, and the hyper base hold is
            // emptied.
            if ( null != combinationHyperJewel )
            {
              combiBaseHold = combinationHyperJewel.basehold;

              if ( null != combiBaseHold )
              {
                combiBaseHold.jewel = null;

                combiBaseHold.InitSpecialTargeted();
              }

              combinationHyperJewel.MappingBaseHoldOnlyPoint( target );
              combinationHyperJewel.HyperBang( true );

              hyperBaseHold.InitSpecialTargeted();
              hyperBaseHold.UnloadJewel();
            }

            // The coroutine started in ShowSpecialBlockBurstEffect sees isComplete on the next
            // frame and runs OnComplete.
            arraivedBlockCount++;

            // Remove로 종료한다. 
            isComplete = arraivedBlockCount >= flyingBlocks.Count;
          } );

          idx++;
        }

        hyperBaseHold.TargetBallTargetedBlock = false;
      } );
    }

    public override bool HoldStageUpdate()
    {
      return true;
    }

    /// <summary>
    /// Calls the stored callback before removing the passive.
    /// </summary>
    protected void OnComplete( Stage stage )
    {
      if ( completeAction != null ) completeAction();
      stage.Remove( this );
    }

    /// <summary>
    /// Polls once per frame until every flight has reported, then finishes the burst.
    /// </summary>
    IEnumerator CheckComplete( Stage stage )
    {
      while ( !isComplete )
      {
        yield return null;
      }

      OnComplete( stage );
    }

    /// <summary>
    /// Ranks a block from -2 to 4. Blocks that are already damaged, banged or hidden get -2.
    /// Low-priority blocks get -1. A block whose mission type matched the drawn type gets 4. A
    /// fixture or attachment gets 3. Baram blocks and chameleon or bomb jewels get 2. A normal
    /// jewel gets 1. Anything else gets 0.
    /// </summary>
    private int GetTargetSortOrder( Stage stage, BaseHold block, bool missionBlock = false )
    {
      if ( block.IsAlreadyDamaged() || ( block.HasJewel() && ( block.jewel.isAlreadyBang || block.jewel.IsHide ) ) )
      {
        return -2;
      }

      if ( block.LowPriority )
        return -1;

      if ( missionBlock )
        return 4;

      if ( block.fixtureCategory != FixtureCategory.None || block.HasAttachment )
      {
        return 3;
      }

      if ( block.jewel != null )
      {
        //Special block effect check code here
        if ( block.IsBaram || block.jewel.equipment == Equipment.Chameleon ||
          block.jewel.equipment == Equipment.Bomb || block.jewel.equipment == Equipment.BombTurn )
        {
          return 2;
        }

        if ( block.jewel.hyperCategory == HyperCategory.Normal )
        {
          return 1;
        }
      }

      return 0;
    }

    /// <summary>
    /// Draws count mission types with replacement. Range with int bounds excludes the upper bound,
    /// so every index is valid for a non-empty list.
    /// </summary>
    private void RandomMissionList( int count )
    {
      var missionList = Scoreboard.instance.missionTable._missionInfoList;

      randomMissionTypeList.Clear();

      for ( int i = 0; i < count; ++i )
      {
        randomMissionTypeList.Enqueue( missionList[UnityEngine.Random.Range( 0, missionList.Count )].MissionType );
      }

      return;
    }

    /// <summary>
    /// The candidates come from stage.CollectBaseHold with a predicate that returns true for base
    /// holds whose isBreakable is false. Each candidate is scored, and the top targetCount are
    /// taken.
    /// </summary>
    protected void CollectBlocksToRemove( Stage stage, ref List<BaseHold> targets, int targetCount )
    {
      targets.Clear();

      var candidate = stage.CollectBaseHold( baseHold =>
      {
        if ( !baseHold.isBreakable )
          return true;

        return false;
      } );

      if ( !candidate.IsNullOrEmpty() )
      {
        // Shuffling first makes ties random, because OrderByDescending keeps the input order among
        // equal keys.
        candidate.Shuffle();

        Dictionary<int, MissionType> dictIsMissionBlock = new Dictionary<int, MissionType>( new IntEqualityComparer() );
        Scoreboard.instance.EvaluateIsMissionBlock( candidate, ( bh, isMissionBlock ) =>
         {
           dictIsMissionBlock.Set( bh.IDbyCoord, isMissionBlock );
         }, drawingTile );

        // 미션판별
        RandomMissionList( targetCount );

        // OrderByDescending computes each key once, so only mission candidates met in shuffled
        // order take entries from the queue until it runs out. A mission fixture block with a
        // matching draw scores 6+4=10. A mission block with a plain normal jewel and no match
        // scores 6+1=7. A block already damaged this match scores -2.
        Func<BaseHold, int> sortFunc = block =>
        {
          if ( stage.ContainsDamagedBlockThisMatch( block.IDbyCoord ) || block.IsSpecialTargeted() )
          {
            return -2;
          }

          var missionType = dictIsMissionBlock.SafeGetValue( block.IDbyCoord, MissionType.None );

          if ( missionType != MissionType.None )
          {
            return 6 + GetTargetSortOrder( stage, block, !randomMissionTypeList.IsNullOrEmpty() ? randomMissionTypeList.Dequeue() == missionType : false );
          }

          return GetTargetSortOrder( stage, block );
        };

        // Fewer candidates than targetCount return a shorter list.
        targets.AddRange( candidate.OrderByDescending( sortFunc ).Take( targetCount ) );
      }
    }

    /// <summary>
    /// Adds the four diagonal neighbours that are on the map, flags them as targeted, and sets
    /// their colour-tile check if drawingTile is true. It counts only neighbours that were newly
    /// added to the set.
    /// </summary>
    protected virtual int GetBreakNeighbors( HashSet<BaseHold> targets, Jewel hyperJewel, bool drawingTile )
    {
      int damagedGridCount = 0;
      
      if ( null != hyperJewel &&
           null != hyperJewel.basehold )
      {
        var directions = new LPDirection[]{ LPDirection.NorthEast, LPDirection.NorthWest, LPDirection.SouthEast, LPDirection.SouthWest };

        foreach ( var i in directions )
        {
          var neighbor = hyperJewel.basehold.GetDirection( i );

          if ( null != neighbor && neighbor.isMap )
          {
            neighbor.CheckedColorTile = neighbor.CheckedColorTile || drawingTile;
            neighbor.TargetBallTargetedBlock = true;

            if(targets.Add(neighbor))
            {
              damagedGridCount++;
            }
          }
        }
      }

      return damagedGridCount;
    }

    /// <summary>
    /// 타겟볼에서 날아가는 오브젝트를 생성합니다.
    /// </summary>
    protected MomoEffectBase CreateFlyingBlock( Stage stage, Vector3 pos, Category category, Jewel CombiHyper = null )
    {
      GameObject flyingBlock = null;

      // A combination uses the special flying prefab. A plain ball uses the normal one.
      if( null != CombiHyper )
      {
        flyingBlock = ( GameObject )stage.flyweights.Acquire( PrefabNames.Effect.SpecialTargetBallBurst_FlyingObject );
      }
      else
      {
        flyingBlock = ( GameObject )stage.flyweights.Acquire( PrefabNames.Effect.TargetBallBurst_FlyingObject );
      }

      if ( null != flyingBlock )
      {
        MomoEffect_FlyingObject flyingBack = flyingBlock.GetComponent<MomoEffect_FlyingObject>();

        if ( null != flyingBack )
        {
          flyingBack.SetTransform( pos, Quaternion.identity );
          flyingBack.SetImage( category );
        }
        // Returns null if the pooled object has no flying-object component.
        return flyingBack;
      }

      return null;
    }

    /// <summary>
    /// 폭발 오브젝트를 풀에서 가져온다.
    /// </summary>
    protected GameObject ReadyToBurst( Stage stage, Jewel hyperJewel )
    {
      var burstObjectName = string.Empty;

      // pool에서 가져오기
      GameObject obj = ( GameObject )stage.flyweights.Acquire( burstObjectName );

      if ( null == obj )
        return null;

      return obj;
    }

    /// <summary>
    /// 대상의 hp를 감소시키고 날라가는 이펙트를 발생시킨다. 
    /// </summary>
    protected void FlyToTarget( Stage stage, BaseHold target, MomoEffectBase flyingBlockObject, System.Action<BaseHold > onComplete = null )
    {
      // A null target reports back at once, so the arrival count still reaches the number of
      // flying blocks.
      if ( target == null )
      {
        Logger.Log( "[TargetBallBurst]no target to break" );

        if ( onComplete != null ) onComplete( target );
        return;
      }

      // target 타겟팅 대상 여부 저장
      target.TargetBallTargetedBlock = true;

      // Each flight keeps its own neighbour list, so a later flight does not change the list
      // used when an earlier flight lands.
      List<BaseHold> neighborsLava = new List<BaseHold>();
      // Lava neighbours are flagged as targeted for the length of the flight and unflagged on
      // landing.
      GetListDamagedToNeighborsLava( target, ref neighborsLava );
      foreach ( BaseHold neighborLava in neighborsLava )
      {
        neighborLava.TargetBallTargetedBlock = true;
      }

      // Each flight gets its own random duration and arc height, so two blocks launched together
      // land at different times.
      flyingTime = UnityEngine.Random.Range( 0.9f, flyingTime_max );
      flyingHeight = UnityEngine.Random.Range( 400f, 500f );

      target.ShowBaseHoldMarker( 0 );
      // The first callback bursts the target and reports back. The second plays the flying object
      // and returns it to the pool when that play ends.
      MPUtilities.PlayMovementWithBezier( flyingBlockObject.gameObject, flyingBlockObject.transform.localScale, flyingBlockObject.transform.localScale,
        flyingBlockObject.transform.position, target.transform.position, flyingTime, 0f, flyingHeight, () =>
      {
        AudioController.Play( AudioNames.InGame.SFX_Block_TargetErase );

        // 타겟 효과 플레이 후 아이템 효과 발동
        MomoEffectBase momoEffect = target.PlayMomoEffect( PrefabNames.Effect.eff_skillblock_target_hit );
        if ( momoEffect != null ) momoEffect.SetColor( target.category.BlockColor() );

        target.HideBaseHoldMark( 0.25f );

        // The targeted flags are cleared before BurstTarget, so the burst does not see them still
        // set.
        target.TargetBallTargetedBlock = false;
        foreach ( BaseHold neighborLava in neighborsLava )
        {
          neighborLava.TargetBallTargetedBlock = false;
        }

        BurstTarget( stage, target, drawingTile );

        if ( onComplete != null ) onComplete( target );
      }, () =>
      {
        flyingBlockObject.Play( -1, () =>
        {
          // 오브젝트를 object풀에 반환.
          stage.flyweights.Release( flyingBlockObject.gameObject );
        } );
      }, null );
    }

    /// <summary>
    /// 폭발 이펙트를 풀에서 가져와 보석 위치에 준비한다.
    /// </summary>
    protected SpecialBlockBurstEffect ReadyToBurstEffect( Stage stage, Jewel hyperJewel )
    {
      // The prefab is the single or the double target-ball effect, as chosen in the constructor.
      GameObject obj = ( GameObject )stage.flyweights.Acquire( burstPrefabName );            // 타입에 맞게 prefab을 가져온다.

      if ( null == obj )
        return null;

      obj.transform.position = hyperJewel.sprite.transform.position;

      burstEffect = obj.GetComponent<SpecialBlockBurstEffect>();

      if ( null != burstEffect )
      {
        burstEffect.SetJewel( hyperJewel.category, hyperJewel.hyperCategory );
      }

      return burstEffect;
    }

    protected bool ShowSpecialBlockBurstEffect( Stage stage, Jewel hyperJewel, System.Action onBang, Jewel combiJewel = null, System.Action<Jewel > onSetCombiJewel = null )
    {
      // Also assigns the burstEffect field, which the callbacks below use.
      burstEffect = ReadyToBurstEffect( stage, hyperJewel );

      if ( null != burstEffect )
      {
        // The counters are reset and the completion poll is started before the effect plays, so
        // arrivals are never counted against old values.
        arraivedBlockCount = 0;
        isComplete = false;
        callEvent = false;

        DelegationWorker.DriveCoroutine( CheckComplete( stage ) );

        if ( combiJewel != null )
        {
          TweenMove( combiJewel, hyperJewel.transform.position, 0.2f, ( j ) =>
          {
            if ( onSetCombiJewel != null ) onSetCombiJewel( j );
            hyperJewel.Hide( true );
          } );
        }
        else
        {
          DelegationWorker.DriveCoroutineWaitForSeconds( 0.2f, () => {
            hyperJewel.Hide( true );
          } );
        }

        // The first callback fires on the effect's animation event. The second fires when the
        // effect ends and runs the bang only if no event fired, so onBang runs once either way.
        burstEffect.Play( ( string str ) =>
        {
          callEvent = true;

          burstEffect.PlayEffect( ( effectPrefab ) =>
          {
            hyperJewel.basehold.PlayMomoEffect( effectPrefab );
          } );

          if ( onBang != null ) onBang();
        }, () =>
        {
          // 이벤트가 호출되지 않은 이펙트의 경우 종료 시점에 처리
          if ( !callEvent )
          {
            burstEffect.PlayEffect( ( effectPrefab ) =>
            {
              hyperJewel.basehold.PlayMomoEffect( effectPrefab );
            } );

            if ( onBang != null ) onBang();
          }

          // 오브젝트를 object풀에 반환.
          stage.flyweights.Release( burstEffect );
        } );
      }
      else
      {
        // Without an effect, the bang runs at once and the burst completes straight away.
        if ( onBang != null ) onBang();
        OnComplete( stage );
      }

      // Reports whether an effect was found and played.
      return burstEffect != null;
    }
  }
}
