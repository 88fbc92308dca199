/*
 * Base behaviour for objects attached to a board cell. OnInitialize links the attachment to the
 * cell's BaseHold and StageObject, snapshots the sorting order of every child sprite and text,
 * turns attached sprites on and starts the idle effect; OnRemove restores the sorting orders and
 * turns the sprites off. The attachment starts DamageProof and loses it on the first fall or
 * remaining-turn change. Damage events arrive through virtual hooks that do nothing here, with
 * DamageAll routed to Damage.
 */
using Momo;
using DorroRa.InGame;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageObjectAttachment : MonoBehaviour
{
    protected DorroRa.InGame.AttachedSprites attachedSprites;

    [SerializeField]
    protected Animation animationBody = null;
    protected PlayAnimation bodyAnimator = null;

    /// <summary>
    /// True after OnInitialize until the first OnStartFall or OnChangedRemainTurn notification;
    /// this class sets it but never reads it.
    /// </summary>
    public bool DamageProof { get; set; }

    protected BaseHold _linkedBaseHold = null;
    protected StageObject _linkedStageObject = null;

    /// <summary>
    /// Returned by IsAlreadyDamaged; cleared on initialize and remove, and by Stone when its hit
    /// animation ends.
    /// </summary>
    protected bool _paring = false;

    protected bool isLive = false;

    /// <summary>
    /// Effect played on the linked stage object; empty means none.
    /// </summary>
    public string idleFxName = string.Empty;
    protected MomoEffectBase idleFx = null;

    public bool IsBreakable = true;

    // Drawing order checkers
    Dictionary<int, int> _spriteDrawingOrderTable = new Dictionary<int, int>();

    /// <summary>
    /// Delegates to OnAwake so subclasses extend setup by overriding and calling base.
    /// </summary>
    void Awake()
    {
        OnAwake();
    }

    /// <summary>
    /// bodyAnimator stays null without an assigned Animation; OnAppearByQuestionBox checks for
    /// that.
    /// </summary>
    protected virtual void OnAwake()
    {
        if (animationBody != null)
        {
            bodyAnimator = new PlayAnimation(animationBody);
        }
    }

    void OnEnable()
    {
        // For the case of reset object
        playIdleFx();
    }

    /// <summary>
    /// Unlinking the stage object means a later OnEnable starts no idle effect until OnInitialize
    /// links it again.
    /// </summary>
    void OnDisable()
    {
        ReleaseFX();

        _linkedStageObject = null;
    }

    void OnDestroy()
    {
        ReleaseFX();
    }

    /// <summary>
    /// The cell references are set before playIdleFx, which needs the stage object.
    /// </summary>
    public virtual void OnInitialize(GameObject stageObject, System.Action onCreateSuccessFunc = null)
    {
		if (bodyAnimator != null)
        {
			bodyAnimator.Stop();
		}
        
        _paring = false;
        isLive = true;

        _linkedBaseHold = stageObject.GetComponent<BaseHold>();
        _linkedStageObject = stageObject.GetComponent<StageObject>();
        
        SaveDrawingOrders();

        // Must be damged from second turn
        DamageProof = true;

        System.Action fallingCanceller = null;
        System.Action turnStartCanceller = null;
        
        if (attachedSprites == null)
        {
            // Looked up once, inactive children included, and cached for later calls.
            attachedSprites = gameObject.GetComponentInChildren<DorroRa.InGame.AttachedSprites>(true);
        }

        if (attachedSprites != null)
        {
            attachedSprites.ON();
        }

        playIdleFx();

        // Each receiver cancels itself after its first call, so each fires at most once per
        // initialize; the canceller variables are declared first so the lambdas can capture them.
        fallingCanceller = Momo.NotiCenter.Instance.RegisterReceiver(Momo.NotiCenter.eNotification.OnStartFall
            , (name, info)=>
        {
            DamageProof = false;
            fallingCanceller();
        });

        // Must be damged from second turn
        turnStartCanceller = Momo.NotiCenter.Instance.RegisterReceiver(Momo.NotiCenter.eNotification.OnChangedRemainTurn
            , (name, info) =>
        {
            DamageProof = false;
            turnStartCanceller();
        });
    }

    /// <summary>
    /// Guards against a second effect, since both OnEnable and OnInitialize call this.
    /// </summary>
    protected void playIdleFx()
    {
        if (!idleFxName.IsNullOrEmpty()
            && idleFx == null
            && _linkedStageObject != null)
        {
            idleFx = _linkedStageObject.PlayMomoEffect(idleFxName);
        }
    }

    /// <summary>
    /// Stops and forgets the effect so playIdleFx can start a fresh one.
    /// </summary>
    protected void ReleaseFX()
    {
        if (idleFx != null)
        {
            idleFx.Stop();
        }

        idleFx = null;
    }

    public virtual void OnGameStart()
    { }

    public virtual bool HideOnDamage()
    {
        return true;
    }

    public virtual void OnReadyToDamage()
    {

    }

    public virtual void DamageAll()
    {
        Damage();
    }

    public virtual void Damage()
    {

    }
    
    public virtual void OnBurst(Stage stage)
    {
    }

    public virtual void OnPared()
    { }

    public virtual void OnNeighborBlockBurst()
    { }
    
    public virtual void OnRemove()
    {
        _paring = false;
        isLive = false;

        RevertSpriteSortingOrders();

        if (attachedSprites != null)
        {
            attachedSprites.OFF();
        }
    }

    /// <summary>
    /// Keyed by GameObject instance ID, inactive children included; each call starts a new table.
    /// </summary>
    public void SaveDrawingOrders()
    {
        _spriteDrawingOrderTable.Clear();
        tk2dSprite[] sprites = gameObject.GetComponentsInChildren<tk2dSprite>(true);

        if (sprites.IsNullOrEmpty() == false)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                tk2dSprite sprite = sprites[i];

                int id = sprite.gameObject.GetInstanceID();
                _spriteDrawingOrderTable.Add(id, sprite.SortingOrder);
            }
        }

        tk2dTextMesh[] texts = gameObject.GetComponentsInChildren<tk2dTextMesh>(true);

        if (texts.IsNullOrEmpty() == false)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                tk2dTextMesh text = texts[i];

                int id = text.gameObject.GetInstanceID();
                _spriteDrawingOrderTable.Add(id, text.SortingOrder);
            }
        }
    }

    /// <summary>
    /// Shifts every child sprite and text relative to its current value, so repeated calls add up;
    /// RevertSpriteSortingOrders restores the snapshot. Example: saved 10, AddDrawingOrders(5)
    /// gives 15, revert gives 10.
    /// </summary>
    public virtual void AddDrawingOrders(int order)
    {
        tk2dSprite[] sprites = gameObject.GetComponentsInChildren<tk2dSprite>(true);

        if (sprites.IsNullOrEmpty() == false)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                tk2dSprite sprite = sprites[i];

                sprite.SortingOrder = sprite.SortingOrder + order;
            }
        }

        tk2dTextMesh[] texts = gameObject.GetComponentsInChildren<tk2dTextMesh>(true);

        if (texts.IsNullOrEmpty() == false)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                tk2dTextMesh text = texts[i];

                text.SortingOrder = text.SortingOrder + order;
            }
        }
    }

    /// <summary>
    /// Only objects present in the last snapshot are restored; nothing happens if no snapshot was
    /// saved.
    /// </summary>
    public void RevertSpriteSortingOrders()
    {
        if (_spriteDrawingOrderTable.IsNullOrEmpty())
        {
            return;
        }

        tk2dSprite[] sprites = gameObject.GetComponentsInChildren<tk2dSprite>(true);

        if (sprites.IsNullOrEmpty())
        {
            return;
        }

        for (int i = 0; i < sprites.Length; i++)
        {
            tk2dSprite sprite = sprites[i];

            int id = sprite.gameObject.GetInstanceID();

            if (_spriteDrawingOrderTable.ContainsKey(id))
            {
                sprite.SortingOrder = _spriteDrawingOrderTable[id];
            }
        }

        tk2dTextMesh[] texts = gameObject.GetComponentsInChildren<tk2dTextMesh>(true);

        if (texts.IsNullOrEmpty())
        {
            return;
        }

        for (int i = 0; i < texts.Length; i++)
        {
            tk2dTextMesh text = texts[i];

            int id = text.gameObject.GetInstanceID();

            if (_spriteDrawingOrderTable.ContainsKey(id))
            {
                text.SortingOrder = _spriteDrawingOrderTable[id];
            }
        }
    }

    public virtual bool IsAlreadyDamaged()
    {
        return _paring;
    }

    protected IEnumerator WaitForTime(float time, System.Action onNext)
    {
        yield return new WaitForSeconds(time);

        if (onNext != null)
        {
            onNext();
        }
    }

    /// <summary>
    /// onNext runs when the disturb clip finishes, or at once when there is no body animator; the
    /// disturb effect plays on the linked object either way.
    /// </summary>
    public virtual void OnAppearByQuestionBox(System.Action onNext) 
    { 
        if (bodyAnimator != null)
        {
            bodyAnimator.StopAndPlay(Momo.PrefabNames.InGame.Block_QuestionBox_Disturb, onNext);
        }
        else
        {
            if (onNext != null)
            { onNext(); }
        }

        if (_linkedStageObject != null)
        {
            _linkedStageObject.PlayMomoEffect(Momo.PrefabNames.Effect.eff_block_questionbox_disturb);
        }
    }
}
