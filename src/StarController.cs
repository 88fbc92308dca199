/*
 * Sets up and animates one constellation on the lobby map from a ConstellationInfoData.
 * SetStarController stores a new copy of the data and reuses or creates a LargerStarObject for
 * each star under _starRoot, hiding any surplus ones. It then picks the textures, links
 * neighbouring stars, fills the bonus-stage reward and rebuilds the reward hit box. The
 * chapterLevel stored there drives every later bonus unlock check, so it must run before the
 * button, reward or texture methods. After a stage clear, OnBlink assigns medals and lights the
 * affected stars in sequence through a coroutine, while StartRandomBlink loops idle blinks until
 * StopRandomBlink halts every coroutine on this behaviour.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using Momo;
using DorroRa;
using DorroRa.UI;

public class StarController : MonoBehaviour
{
    [SerializeField]
    private Transform _starRoot;
    public Transform StarRoot { get { return _starRoot; } }

    [SerializeField]
    private UIWidget _UnLockObject;

    [SerializeField]
    private UITexture _ttUnLock_colored;

    [SerializeField]
    private UITexture _ttUnLock_additive;

    [SerializeField]
    private UIWidget _LockObject;

    [SerializeField]
    private UITexture _ttLock_overlay;

    [SerializeField]
    private UIToolTip bonusStageLocked;

    [SerializeField]
    private GameObject _rewardRoot;
    public GameObject RewardRoot { get { return _rewardRoot; } }

    [SerializeField]
    private GameObject _rewardPivot;
    /// <summary>
    /// Setting visibility also rebuilds the button collider, since that collider mirrors the reward
    /// root's box only while the root is active.
    /// </summary>
    public bool RewardVisible
    {
        get { return _rewardRoot.activeSelf; }
        set
        {
            _rewardRoot.SetActive(value);
            _updateRewardCollider();
        }
    }

    [SerializeField]
    private float blinkDelayTime = 0.6f;

    [SerializeField]
    private MPUIButton _constellationButton;

    [SerializeField]
    private GameObject unLockRuby;

    [SerializeField]
    private GameObject lockRuby;

    /// <summary>
    /// Pool of star objects: entries past the current star count stay in the list but are
    /// deactivated, so Count can exceed the number of shown stars.
    /// </summary>
    private List<LargerStarObject> largerStarObjects = new List<LargerStarObject>();
    public GameObject prefab_particle_Lobby_Starsign_clear;
    private GameObject particle_Lobby_Starsign_clear;

    private float fMinRandomTime = 15.0f;//블링 랜덤 시간 
    private float fMaxRandomTime = 30.0f;//블링 랜덤 시간 
    public List<LargerStarObject> LargerStarObjects { get { return largerStarObjects; } }


    private ConstellationInfoData constellationInfoData;

    public ConstellationInfoData constellationData { get { return constellationInfoData; } }
    private int chapterLevel;

    public UILabel TitleText;

    public Action OnOpenStartPopup;
    public Action OnClosedStartPopup;

    private IDisposable _goldMedalCountDisposable;
    private List<ItemId> _rewardItems = new List<ItemId>();
    /// <summary>
    /// Collider this component adds to the constellation button to mirror the reward root's box; it
    /// is replaced on every _updateRewardCollider.
    /// </summary>
    private BoxCollider _rewardButtonCollider;

    void OnDestroy()
    {
        constellationInfoData = null;

        if (particle_Lobby_Starsign_clear != null)
        {
            // DestroyImmediate removes the lazily created particle at once rather than at the end
            // of the frame.
            DestroyImmediate(particle_Lobby_Starsign_clear);
            particle_Lobby_Starsign_clear = null;
        }

        largerStarObjects.Clear();
    }

    private void SetActiveParticle(bool active)
    {
        // The particle is created on first need as a child of this object, and only when a prefab
        // is assigned; with no prefab the call does nothing.
        if (particle_Lobby_Starsign_clear == null
        && prefab_particle_Lobby_Starsign_clear != null)
        {
            particle_Lobby_Starsign_clear = Instantiate(prefab_particle_Lobby_Starsign_clear, transform);
        }

        // The local transform is reset on each call so the effect sits at this object's origin at
        // unit scale.
        if (particle_Lobby_Starsign_clear != null)
        {
            particle_Lobby_Starsign_clear.transform.localPosition = Vector3.zero;
            particle_Lobby_Starsign_clear.transform.localRotation = Quaternion.identity;
            particle_Lobby_Starsign_clear.transform.localScale = Vector3.one;
            particle_Lobby_Starsign_clear.SetActive(active);
        }
    }

    public void Reset()
    {
        for (int i = 0; i < largerStarObjects.Count; i++)
        {
            largerStarObjects[i].Reset();
        }
    }

    public void StartRandomBlink()
    {
        StartCoroutine(OnRandomBlink());
    }

    /// <summary>
    /// Waits 15 to 30 seconds, then blinks six consecutive stars from a random start index of 0 to
    /// 8, each wait lasting what RandomBlink returns; e.g. start 4 blinks stars 4 to 9. Indices
    /// reach up to 13, so the list needs at least 14 entries for every draw.
    /// </summary>
    private IEnumerator OnRandomBlink()
    {
        float randomRange = UnityEngine.Random.Range(fMinRandomTime, fMaxRandomTime);

        yield return new WaitForSeconds(randomRange);

        int startIndex = UnityEngine.Random.Range(0, 9);

        for (int i = startIndex; i < startIndex + 6; ++i)
        {
            yield return new WaitForSeconds(largerStarObjects[i].RandomBlink());
        }

        // Restarts itself instead of looping, so the cycle runs until StopRandomBlink stops all
        // coroutines.
        StartRandomBlink();
    }

    public void StopRandomBlink()
    {
        // This also stops _blinkStars and _showReward, and a pending onCompleted callback then
        // never runs.
        StopAllCoroutines();
    }

    public void SetStarController(ConstellationInfoData constellationData, int chapterLevel = 0, bool isForcedLock = false)
    {
        // Works on a new ConstellationInfoData built from the argument rather than on the caller's
        // instance.
        constellationInfoData = new ConstellationInfoData(constellationData);
        this.chapterLevel = chapterLevel;

        // The reward root gets a fixed position before _updateRewardCollider, which offsets the
        // button collider by this local position.
        _rewardRoot.transform.localPosition = new Vector3(120.0f, 70.0f, 0.0f);

        if (null != TitleText)
        {
            TitleText.transform.localPosition = constellationInfoData.titlePosition;
        }

        // Stays true only if every star in the data has a medal other than NotCleared.
        bool isActiveConstellation = true;
        int i;

        for (i = 0; i < constellationInfoData._starDataList.Count; i++)
        {
            // Reuses a pooled star when one exists at this index; otherwise a new one is created
            // under _starRoot and named after its node ID.
            if (largerStarObjects.Count <= i)
            {
                var go = Momo.MomoExtension.CreateInstance(ChapterManager.Instance.LargerStarPrefab, _starRoot);
                if (null != go)
                {
                    go.name = constellationInfoData._starDataList[i].NodeID.ToString();
                    var comp = go.GetComponent<LargerStarObject>();
                    if (null != comp)
                    {
                        comp.Initialze();
                        comp.gameObject.SetActive(true);
                        comp.SetStarObject(constellationInfoData._starDataList[i], this.chapterLevel, eStarType.eStarType_LargerStarObject);
                        largerStarObjects.Add(comp);
                    }
                }
            }
            else
            {
                largerStarObjects[i].gameObject.SetActive(true);
                largerStarObjects[i].SetStarObject(constellationInfoData._starDataList[i], this.chapterLevel, eStarType.eStarType_LargerStarObject);
            }

            if (isActiveConstellation && largerStarObjects[i].MedalType == StageClearGrade.NotCleared)
                isActiveConstellation = false;
        }

        // i now equals the data's star count, and any remaining pooled stars are hidden, not
        // destroyed.
        for (; i < largerStarObjects.Count; i++)
        {
            largerStarObjects[i].gameObject.SetActive(false);
        }

        if (_goldMedalCountDisposable != null)
        {
            _goldMedalCountDisposable.Dispose();
            _goldMedalCountDisposable = null;
        }

        SetRewardItem(DorroRa.ZoneDataHelper.GetBonusStageClearGrade(chapterLevel));

        // A forced lock applies only while some star is still NotCleared; e.g. with all stars
        // cleared and isForcedLock true, isConnected is false and the texture follows the bonus
        // unlock state alone.
        var isConnected = isActiveConstellation ? false : isForcedLock;
        // An empty name makes SetConstellationTexture fall back to the data's own texture name.
        SetConstellationTexture(string.Empty, isConnected);

        // 연결 성좌 설정
        SetSmallerStarObjects();

        // When LobbyMapInfoTool.Instance is null, this sets the title and runs SetRewardItem a
        // second time with the same grade.
        SetActiveByInfoObject();

        _updateRewardCollider();

        SetConstellationTouchMark();
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the old collider briefly coexists with the
    /// new one. A new collider is added only when the reward root is active and has its own
    /// BoxCollider; its center is that box's center shifted by the root's local position, e.g. plus
    /// (120, 70, 0) after SetStarController.
    /// </summary>
    private void _updateRewardCollider()
    {
        if (_rewardButtonCollider != null)
        {
            Destroy(_rewardButtonCollider);
            _rewardButtonCollider = null;
        }

        if (_rewardRoot.activeSelf && _constellationButton != null)
        {
            var collider = _rewardRoot.GetComponent<BoxCollider>();
            if (collider != null)
            {
                _rewardButtonCollider = _constellationButton.gameObject.AddComponent<BoxCollider>();
                if (_rewardButtonCollider != null)
                {
                    _rewardButtonCollider.center = collider.center + _rewardRoot.transform.localPosition;
                    _rewardButtonCollider.size = collider.size;
                }
            }
        }
    }

    public void SetConstellationTouchMark()
    {
        if (_constellationButton != null)
        {
            // The touch animation plays only while the chapter's bonus stage is unlocked and is
            // cleared otherwise.
            if (ZoneDataHelper.IsBonusStageUnlock(chapterLevel))
            {
                _constellationButton.NormalAnimation = "LobbyTouchRuby";
            }
            else
            {
                _constellationButton.NormalAnimation = string.Empty;
            }
        }
    }

    public void OnConstellationButtonClicked()
    {
        // If unlocked, the bonus stage opens through the lobby scene with the popup callbacks, and
        // with no lobby scene nothing happens; if locked, the locked tooltip toggles instead.
        if (ZoneDataHelper.IsBonusStageUnlock(chapterLevel))
        {
            if (DorroRa.Scene.SceneController.Lobby != null)
            {
                DorroRa.Scene.SceneController.Lobby.OpenBonusStage(chapterLevel, OnOpenStartPopup, OnClosedStartPopup);
            }
        }
        else
        {
            bonusStageLocked.OnToggle();
        }
    }

    public void SetChapterTitle(int chapterLevel)
    {
        if (null != TitleText)
        {
            var indexText = StringHelper.ColorToHex(DiaryStarViewController.ConstellationIndexText);
            var titleColor = Momo.ConstantValues.Colors.ConstellationTitleColor;
            // NGUI colour markup: the index colour, '#' and the chapter number, then the title
            // colour and the chapter name; e.g. chapter 3 gives [index]#3 [title]name.
            TitleText.text = string.Format("[{0}]#{1} [{2}]{3}", indexText, chapterLevel, titleColor, DorroRa.Name.Chapter(chapterLevel));
        }
    }
    private void SetActiveByInfoObject()
    {
        // While the map info tool exists, the title and rewards are left untouched.
        if (null != LobbyMapInfoTool.Instance )
            return;

        SetChapterTitle(chapterLevel);
        SetRewardItem(ZoneDataHelper.GetBonusStageClearGrade(chapterLevel));
    }

    /// <summary>
    /// prevClearGrade is compared with &lt;, so the enum's numeric order decides which grades still
    /// count as unearned.
    /// </summary>
    public void SetRewardItem(StageClearGrade prevClearGrade)
    {
        _rewardItems.Clear();

        // Collects reward IDs for every grade above prevClearGrade; e.g. Bronze yields the Silver
        // and Gold rewards, and Gold yields none. A locked bonus stage leaves the list empty.
        if (ZoneDataHelper.IsBonusStageUnlock(chapterLevel))
        {
            if (prevClearGrade < StageClearGrade.Bronze)
            {
                _rewardItems.AddRange(ZoneDataHelper.GetBonusStageClearReward(chapterLevel, StageClearGrade.Bronze).Select(i => i.Id));
            }

            if (prevClearGrade < StageClearGrade.Silver)
            {
                _rewardItems.AddRange(ZoneDataHelper.GetBonusStageClearReward(chapterLevel, StageClearGrade.Silver).Select(i => i.Id));
            }

            if (prevClearGrade < StageClearGrade.Gold)
            {
                _rewardItems.AddRange(ZoneDataHelper.GetBonusStageClearReward(chapterLevel, StageClearGrade.Gold).Select(i => i.Id));
            }
        }

        // isLock is true when the bonus stage is unlocked, so unLockRuby shows then and lockRuby
        // shows otherwise.
        var isLock = ZoneDataHelper.IsBonusStageUnlock(chapterLevel);
        unLockRuby.SetActive(isLock);
        lockRuby.SetActive(!isLock);

        // The reward root shows only when rewards remain and the common scene controller reports a
        // chapter bonus reward for this chapter.
        if (_rewardItems.Count > 0)
        {
            if (DorroRa.Scene.SceneController.Common.HasChapterBonusReward(chapterLevel))
            {
                _rewardRoot.SetActive(true);
            }
            else
            {
                _rewardRoot.SetActive(false);
            }
        }
        else
        {
            _rewardRoot.SetActive(false);
        }

        // The particle follows the reward list alone, not HasChapterBonusReward, so it can show
        // while the reward root is hidden.
        SetActiveParticle(_rewardItems.Count > 0);
    }

    public void ShowReward(Action onCompleted)
    {
        StartCoroutine(_showReward(onCompleted));
    }

    private IEnumerator _showReward(Action onCompleted)
    {
        // The reward pops in only when it is hidden and has items: scale goes from zero to one
        // over 0.5 seconds with an elastic ease, and the wait matches the tween. onCompleted runs
        // in either case.
        if (!_rewardRoot.activeSelf && _rewardItems.Count > 0)
        {
            _rewardRoot.SetActive(true);

            _rewardPivot.transform.localScale = Vector3.zero;
            LeanTween.scale(_rewardPivot, Vector3.one, 0.5f).setEaseOutElastic();
            yield return new WaitForSeconds(0.5f);
        }

        if (onCompleted != null)
        {
            onCompleted();
        }
    }

    public void SetSmallerStarObjects()
    {
        // Hidden pooled stars are walked too, and node ID 0 is skipped.
        for (int i = 0; i < largerStarObjects.Count; i++)
        {
            if (largerStarObjects[i].StarData.NodeID != 0)
            {
                CreateStarLinkages(largerStarObjects[i].StarData.NodeID);
            }
        }
    }

    /// <summary>
    /// Links a star to its previous node's star and links the next node's star back to it. The
    /// HasLinkage checks stop a second CreateLinkage for a pair reached from both sides; e.g.
    /// processing 5 links it to 4, and processing 4 later finds that 5 already has the link.
    /// </summary>
    private void CreateStarLinkages(int nodeID)
    {
        var starObject = LargerStarObjects.Find(nodeID);

        if (null != starObject)
        {
            if (starObject.StarData.PreviousNodeID != 0)
            {
                var previewSTarObject = LargerStarObjects.Find(starObject.StarData.PreviousNodeID);

                if (null != previewSTarObject)
                {
                    starObject.AddLinkedID(nodeID);

                    if (!starObject.HasLinkage(starObject.StarData.PreviousNodeID))
                    {
                        starObject.CreateLinkage(previewSTarObject);
                    }
                }
            }

            // Cleared stars get Blink(false) during setup, while OnBlink later calls Blink(true)
            // for newly cleared ones.
            if(starObject.MedalType != StageClearGrade.NotCleared)
            {
                starObject.Blink(false);
            }

            if(starObject.StarData.NextNodeID != 0)
            {
                var nextStarObject = LargerStarObjects.Find(starObject.StarData.NextNodeID);

                if (null != nextStarObject)
                {
                    nextStarObject.AddLinkedID(nodeID);

                    if (!nextStarObject.HasLinkage(starObject.StarData.NodeID))
                    {
                        nextStarObject.CreateLinkage(starObject);
                    }
                }
            }
        }
    }
    /// <summary>
    /// After a stage's first clear: gives the stage's star and the stars around it the new medal,
    /// then, blinkDelayTime later, lights them one after another, each waiting its own DelayTime.
    /// </summary>
    public void OnBlink(bool isChangedStage, int stageNo, StageClearGrade medal)
    {
        var starObjects = CheckedStarObject(isChangedStage, stageNo, medal);
        if (null == starObjects)
            return;

        StartCoroutine(_blinkStars(starObjects));
    }

    private IEnumerator _blinkStars(List<StarObject> starObjects)
    {
        // blinkDelayTime (0.6 seconds by default) passes before the first star; each later star
        // then waits the previous star's DelayTime.
        yield return new WaitForSeconds(blinkDelayTime);

        for (int i = 0; i < starObjects.Count; i++)
        {
            starObjects[i].Blink(true);
            yield return new WaitForSeconds(starObjects[i].DelayTime);
        }
    }

    private List<StarObject> CheckedStarObject(bool isChangedStage, int stageNo, StageClearGrade medal)
    {
        // Returns null when the stage's star is not in this constellation; otherwise the list
        // starts with that star and grows in order without duplicates.
        var stageNodeId = ZoneDataHelper.GetStageStarNodeId(stageNo);
        var stageStarObj = LargerStarObjects.Find(stageNodeId);

        if (null == stageStarObj)
            return null;

        var starObjectList = new List<StarObject>();

        starObjectList.Add(stageStarObj);
        stageStarObj.MedalType = medal;

        if (stageStarObj.MedalType != StageClearGrade.NotCleared)
        {
            // The first walk covers node IDs from the previous stage's node through this stage's
            // node and gives the medal to each star found; e.g. a previous stage at node 7 and
            // this stage at node 10 walks 7 to 10.
            var preStageNodeId = ZoneDataHelper.GetStageStarNodeId(stageNo - 1);
            // 전 단계 노드까지 밝게 했다가 전 단계가 NotCleared로 표시되었다면 문제가 발생한다.
            for (int i = preStageNodeId; i <= stageNodeId; i++)
            {
                var star = LargerStarObjects.Find(i);

                if (null != star)
                {
                    star.MedalType = medal;
                    if (i > preStageNodeId && star.MedalType != StageClearGrade.NotCleared && star.StarData.PreviousNodeID != 0) // preStageNodeId인 경우 이전 성좌에서 조사됨
                    {
                        star.GetLinkedObjectsList(star.StarData.PreviousNodeID, ref starObjectList);
                    }
                    if (!starObjectList.Contains(star))
                        starObjectList.Add(star);
                }
            }
        }

        if (stageStarObj.MedalType != StageClearGrade.NotCleared)
        {
            // The second walk covers nodes after this stage's node up to, but not including, the
            // next stage's node, e.g. 11 and 12 when the next stage is at 13, and updates only
            // stars already cleared.
            var nextStageNodeId = ZoneDataHelper.GetStageStarNodeId(stageNo + 1);
            for (int i = stageNodeId + 1; i < nextStageNodeId; i++)
            {
                var star = largerStarObjects.Find(i);
                if (star != null && star.MedalType != StageClearGrade.NotCleared)
                {
                    star.MedalType = medal;
                    if (star.StarData.PreviousNodeID != 0)
                        star.GetLinkedObjectsList(star.StarData.PreviousNodeID, ref starObjectList);
                    if (!starObjectList.Contains(star))
                        starObjectList.Add(star);
                }
            }
        }

        return starObjectList;
    }

    public UITexture mTexture { get { return _ttUnLock_colored; } }
    /// <summary>
    /// Both the _white and _black textures must load, or nothing changes, including the lock
    /// visuals. The unlocked view shows under the map info tool, or when there is no forced lock
    /// and the bonus stage is unlocked.
    /// </summary>
    public void SetConstellationTexture(string textureName = "", bool isForcedLock = false)
    {
        if(textureName == string.Empty)
            textureName = constellationInfoData._constellationTexture;

        var curr = Resources.Load<Texture2D>(Momo.ConstantValues.Path.TextureConstellationFolderPath + textureName + "_white");
        var black = Resources.Load<Texture2D>(Momo.ConstantValues.Path.TextureConstellationBlackFolderPath + textureName + "_black");

        if(curr != null && black != null)
        {
            _ttUnLock_colored.mainTexture = curr;
            _ttUnLock_colored.SetDimensions(curr.width, curr.height);

            _ttUnLock_additive.mainTexture = curr;
            _ttUnLock_additive.SetDimensions(curr.width, curr.height);

            _ttLock_overlay.mainTexture = black;
            _ttLock_overlay.SetDimensions(black.width, black.height);

            if( null != LobbyMapInfoTool.Instance || 
                (false == isForcedLock && ZoneDataHelper.IsBonusStageUnlock(chapterLevel)) )
            {
                _UnLockObject.gameObject.SetActive(true);
                _LockObject.gameObject.SetActive(false);
            }
            else
            {
                _UnLockObject.gameObject.SetActive(false);
                _LockObject.gameObject.SetActive(true);
            }
        }
    }

    public void DeleteObject(LargerStarObject starObject)
    {
        Destroy(starObject.gameObject);
        largerStarObjects.Remove(starObject);
    }

    public void DeleteAllObject()
    {
        // Iterates backwards because DeleteObject removes each entry from the list as it goes.
        for (int i = largerStarObjects.Count - 1; i >= 0; i--)
        {
            DeleteObject(largerStarObjects[i]);
        }

        largerStarObjects.Clear();
    }

    public List<StarInfoData> GetStarInfoDataList()
    {
        // Includes every pooled star, hidden ones too.
        List<StarInfoData> starList = new List<StarInfoData>();
        for (int i=0; i < largerStarObjects.Count; i++)
        {
            starList.Add(largerStarObjects[i].StarData);
        }

        return starList;
    }

    private int CompareStagePos(LargerStarObject star1, LargerStarObject star2)
    {
        // Orders stars by ascending node ID and places node ID 0 after all others.
        if (star1.StarData.NodeID == 0)
            return 1;
        else if (star2.StarData.NodeID == 0)
            return -1;
        else
            return star1.StarData.NodeID.CompareTo(star2.StarData.NodeID);
    }
}
