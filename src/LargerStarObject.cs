/*
 * Defines the large stars of a constellation map and the chains of small stars drawn between them.
 * A LargerStarObject takes its position and shape from a StarInfoData, works out its medal from
 * the results of the chapter stages it covers, and colours or shines itself by that medal.
 * CreateLinkage fills a pooled SmallerStarObjects group with evenly spaced small stars toward
 * another star; Reset frees those groups by setting their NodeID to 0, which GetLinkedObjects
 * looks for to reuse them. GetLinkedObjectsList later marks a link Gold once and hands its small
 * stars to the caller, and FlyingStar sends a temporary sprite along a curve.
 */
using Momo;
using DorroRa;
using DorroRa.Service;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One pooled chain of small stars toward one other star; NodeID 0 marks the chain as free for
/// reuse.
/// </summary>
public class SmallerStarObjects
{
    public int NodeID;
    public Transform Parent;
    public StageClearGrade MedalType;
    public List<SmallerStarObject> Objects;

    public SmallerStarObjects(Transform parent)
    {
        // Each chain gets its own empty child under the given star at zero offset and unit scale,
        // so the small stars' local positions are offsets from that star.
        GameObject parentObject = new GameObject();
        parentObject.transform.parent = parent;
        parentObject.transform.localPosition = Vector3.zero;
        parentObject.transform.localScale = Vector3.one;
        Parent = parentObject.transform;
        Objects = new List<SmallerStarObject>();
    }
}

public static class LargerStarObjectExtensions
{
    public static LargerStarObject Find(this List<LargerStarObject> list, int nodeId)
    {
        // A star with no StarData has a null NodeId, which the ?? turns into nodeId itself, so
        // such a star matches any id; otherwise the ids must be equal, e.g. NodeId 4 matches only
        // 4.
        return list.Find(obj => (obj.NodeId ?? nodeId) == nodeId);
    }
}

public class LargerStarObject : StarObject
{
    [SerializeField]
    private bool fixedObject = false;

    public bool FixedObject { get { return fixedObject; } }

    private Transform selectObject = null;

    private StarInfoData starData = null;
    public StarInfoData StarData { get { return starData; } }

    /// <summary>
    /// Set by SetMedalType; NotCleared draws the star black and also decides whether linked small
    /// stars are lit.
    /// </summary>
    public StageClearGrade MedalType = StageClearGrade.NotCleared;
    private BoxCollider boxCollider = null;
    private int chapterLevel = 0;

    /// <summary>
    /// Length of one shine, half fading in and half fading out; Awake also adds it to DelayTime.
    /// </summary>
    private float shineDelayTime = 1f;
    [SerializeField] private UITexture textureStarTwinkle;
    [SerializeField] private UITexture textureShineStar;
    [SerializeField] private UITexture textureCircle;

    private UILabel label = null;
    /// <summary>
    /// Pool of small-star chains; entries are reused and are not removed here.
    /// </summary>
    private List<SmallerStarObjects> _starLinkages = new List<SmallerStarObjects>();
    private List<int> nodeIDList = new List<int>();
    /// <summary>
    /// Spacing handed to MPUtilities.SubdividePoints when laying small stars between two stars.
    /// </summary>
    [SerializeField] private float fStarLinkDistance = 7f;

    /// <summary>
    /// Chance, from 0 to 1, that RandomBlink also shines textureShineStar; 0.2 gives about one call
    /// in five.
    /// </summary>
    [SerializeField] private float randomShineStarBlink = 0.2f;
    [SerializeField] private float randomBlinkTime = 0.2f;

    [Header("Flying Animation")]
    [SerializeField] private GameObject tailEffect;
    [SerializeField] private float sineCurvePower = 0.1f;
    [SerializeField] private float shootTime = 1f;
    [SerializeField] private int shootImageDepth = 300;
    [SerializeField] private Vector3 shootCenterScale = new Vector3(2f, 2f, 1f);

    public Nullable<int> NodeId
    {
        get { return StarData?.NodeID; }
    }

    public void AddLinkedID(int nodeID)
    {
        // Records an extra linked node, skipping duplicates and this star's own next and previous
        // nodes.
        if (!nodeIDList.Contains(nodeID) && starData.NextNodeID != nodeID && starData.PreviousNodeID != nodeID)
        {
            nodeIDList.Add(nodeID);
        }
    }

    public List<int> GetLinkedIDList()
    {
        return nodeIDList;
    }

    public bool HasLinkage(int nodeID)
    {
        return _starLinkages.Any(o => o.NodeID == nodeID);
    }

    private SmallerStarObjects GetLinkedObjects(int nodeID)
    {
        // Takes the first free chain (NodeID 0) or creates a new one, then assigns it to nodeID
        // and shows it; the search is for a free slot, not for an existing chain of nodeID.
        SmallerStarObjects result = _starLinkages.Find(o => o.NodeID == 0);
        if (result == null)
        {
            result = new SmallerStarObjects(transform);
            _starLinkages.Add(result);
        }

        result.Parent.gameObject.SetActive(true);
        result.NodeID = nodeID;
        result.Parent.name = nodeID.ToString();
        return result;
    }

    public bool GetLinkedObjectsList(int nodeID, ref List<StarObject> linkedObjects)
    {
        // Returns true when a chain to nodeID exists; only the first call for it upgrades the
        // chain to Gold and appends its small stars not already in linkedObjects, so a repeat call
        // returns true but adds nothing.
        for (int i = 0; i < _starLinkages.Count; ++i)
        {
            if (nodeID == _starLinkages[i].NodeID)
            {
                if (_starLinkages[i].MedalType != StageClearGrade.Gold)
                {
                    _starLinkages[i].MedalType = StageClearGrade.Gold;
                    for (int j = 0; j < _starLinkages[i].Objects.Count; ++j)
                    {
                        if (!linkedObjects.Contains(_starLinkages[i].Objects[j]))
                        {
                            linkedObjects.Add(_starLinkages[i].Objects[j]);
                        }
                    }
                }
                return true;
            }
        }

        return false;
    }


    public void CreateLinkage(LargerStarObject destStar)
    {
        Vector3 sourceLocalPos = transform.localPosition;
        Vector3 desPos = destStar.transform.localPosition;

        SmallerStarObjects smallerStars = GetLinkedObjects(destStar.starData.NodeID);
        Vector3 parentPos = sourceLocalPos;
        int starCount = 0;


        // Existing small stars are reused by index, and new ones are created only when the path
        // needs more than the pool holds.
        foreach (var loc in MPUtilities.SubdividePoints(desPos, sourceLocalPos, fStarLinkDistance))
        {
            SmallerStarObject smallerStar = null;
            if (smallerStars.Objects.Count > starCount)
            {
                smallerStar = smallerStars.Objects[starCount];
                smallerStar.transform.parent = smallerStars.Parent;
            }
            else
            {
                smallerStar = Momo.MomoExtension.CreateInstance<SmallerStarObject>(Singleton<ChapterManager>.Instance.SmallerStarPrefab, smallerStars.Parent);
                smallerStars.Objects.Add(smallerStar);
            }

            smallerStar.gameObject.name = (starCount + 1).ToString();
            smallerStar.gameObject.SetActive(true);

            // Points come in the shared parent space and are made local to this star by
            // subtracting its position, e.g. with this star at (10,0) a point at (17,0) becomes
            // (7,0).
            smallerStar.transform.localPosition = loc - parentPos;
            // A small star is lit only when both end stars have some medal.
            smallerStar.Init(MedalType != StageClearGrade.NotCleared && destStar.MedalType != StageClearGrade.NotCleared);

            ++starCount;
        }

        // Leftovers from a longer earlier path are hidden rather than destroyed.
        while (starCount < smallerStars.Objects.Count)
        {
            smallerStars.Objects[starCount++].gameObject.SetActive(false);
        }
    }

    private void Awake()
    {
        // Sets the star type early and lengthens the inherited delay by one shine duration.
        starType = eStarType.eStarType_LargerStarObject;
        DelayTime += shineDelayTime;
    }

    public override void Reset()
    {
        // Frees every chain: NodeID 0 is the free mark GetLinkedObjects searches for, and
        // NotCleared lets GetLinkedObjectsList upgrade the chain again.
        for (int i = 0; i < _starLinkages.Count; ++i)
        {
            _starLinkages[i].NodeID = 0;
            _starLinkages[i].Parent.gameObject.SetActive(false);
            _starLinkages[i].MedalType = StageClearGrade.NotCleared;
            _starLinkages[i].Parent.name = _starLinkages[i].NodeID.ToString();

            for (int j = 0; j < _starLinkages[i].Objects.Count; ++j)
            {
                _starLinkages[i].Objects[j].Reset();
            }
        }

        if (null != textureStarTwinkle)
        {
            textureStarTwinkle.gameObject.SetActive(false);
        }

        if (null != textureShineStar)
        {
            textureShineStar.gameObject.SetActive(false);
        }

        if (null != textureCircle)
        {
            textureCircle.gameObject.SetActive(false);
        }
    }

    public override void Initialze()
    {
        if (null != LobbyMapInfoTool.Instance)
        {
            // The collider exists only while LobbyMapInfoTool exists and is sized later in
            // SetInfo.
            boxCollider = gameObject.AddComponent<BoxCollider>();
            boxCollider.isTrigger = true;
        }

        spStar.depth = depth;
        // The overlay textures sit one depth above the star sprite so they draw on top of it.
        if (null != textureStarTwinkle)
        {
            textureStarTwinkle.depth = depth + 1;
        }

        if (null != textureShineStar)
        {
            textureShineStar.depth = depth + 1;
        }

        if (null != textureCircle)
        {
            textureCircle.depth = depth + 1;
        }
    }

    public override void Blink(bool isClear = false)
    {
        // Any medal draws the star white; the twinkle shine plays only when isClear is passed, so
        // SetMedalType's calls recolour without shining.
        switch (MedalType)
        {
            case StageClearGrade.NotCleared:    spStar.color = Color.black; break;
            case StageClearGrade.Bronze:
            case StageClearGrade.Silver:
            case StageClearGrade.Gold:
                if (isClear && null != textureStarTwinkle)
                    ShineAnimation(textureStarTwinkle);

                spStar.color = Color.white;
                break;
        }
    }

    public float RandomBlink()
    {
        // The circle shines on every call, the shine star only when the roll falls under
        // randomShineStarBlink; the return value is the fixed randomBlinkTime, not a random one.
        float rndShineValue = UnityEngine.Random.Range(0f, 1f);

        if(null != textureCircle)
        {
            ShineAnimation(textureCircle);
        }

        if (rndShineValue < randomShineStarBlink && null != textureShineStar)
        {
            ShineAnimation(textureShineStar);
        }

        return randomBlinkTime;
    }

    public void SetStagePos(int stagePos)
    {
        // Overwrites the node id; in the map tool a black number label is created once and then
        // only its text is updated.
        starData.NodeID = stagePos;

        if (null != LobbyMapInfoTool.Instance)
        {
            if (null == label)
            {
                GameObject labelObject = new GameObject();
                labelObject.transform.parent = this.transform;
                labelObject.transform.localPosition = Vector3.zero;
                labelObject.transform.localScale = Vector3.one;
                label = labelObject.AddComponent<UILabel>();
                label.trueTypeFont = LobbyMapInfoTool.Instance.Font;
                label.color = Color.black;
                label.depth = 200;
            }

            if (null != label)
            {
                label.text = stagePos.ToString();
            }
        }
    }

    public void SetStarObject(StarInfoData starData, int chapterLevel, eStarType starType)
    {
        // Keeps a new StarInfoData built from the argument, then applies position and shape before
        // working out the medal.
        this.starData = new StarInfoData(starData);
        this.chapterLevel = chapterLevel;
        this.starType = starType;

        SetInfo();
        SetMedalType();
    }

    public void SetStarObject()
    {
        // Editor path: data from the current position and the shape picked in
        // ConstellationMapController, with chapter level 0.
        starData = new StarInfoData();
        starData.Position = this.transform.localPosition;
        starData.Shape = Singleton<ConstellationMapController>.Instance.GetStarShape();
        this.chapterLevel = 0;
        starType = eStarType.eStarType_LargerStarObject;

        SetInfo();
        SetMedalType();
    }

    private void SetInfo()
    {
        this.transform.localPosition = starData.Position;
        this.transform.localEulerAngles = Vector3.zero;
        this.transform.localScale = Vector3.one;

        spStar.spriteName = Momo.SpriteNames.Lobby.GetStarShape(starData.Shape);
        spStar.MakePixelPerfect();

        if (null != boxCollider)
        {
            boxCollider.size = new Vector3(spStar.width, spStar.height);
        }
    }

    private void SetMedalType()
    {
        // In the map tool, and for node 0, the star is set to Gold straight away.
        if(null != LobbyMapInfoTool.Instance)
        {
            MedalType = StageClearGrade.Gold;
            Blink();
            return;
        }

        if(starData.NodeID == 0)
        {
            MedalType = StageClearGrade.Gold;
            Blink();
            return;
        }

        int firstStageLevel = ZoneDataHelper.GetFirstStageNo(chapterLevel);
        int lastStageLevel = ZoneDataHelper.GetLastStageNo(chapterLevel);

        GameService.StagePlayResult result = MPServiceFacade.Game.LastStagePlayResult;

        StageClearGrade medal = StageClearGrade.NotCleared;
        // Each chapter stage whose star node id is at or after this star's node contributes its
        // grade and the best wins; e.g. with NodeID 3 and stage node ids 2, 5 and 8, only the last
        // two stages count. The < comparison relies on the enum's order.
        for (int i = firstStageLevel; i <= lastStageLevel; ++i)
        {
            if (starData.NodeID <= ZoneDataHelper.GetStageStarNodeId(i))
            {
                StageClearGrade stageMedal = StageClearGrade.NotCleared;
                // For a stage that LastStagePlayResult reports as newly cleared, the grade from
                // before that clear is used instead of the stored one.
                if (Singleton<UserManager>.Instance.userData.IsClearStageLevel &&
                    result?.IsNewlyCleared(i) == true)
                {
                    stageMedal = result.PrevClearGrade;
                }
                else
                {
                    stageMedal = StageDataHelper.GetStageClearGrade(chapterLevel, ZoneDataHelper.GetStageOrder(i, chapterLevel));
                }

                if (medal < stageMedal)
                {
                    medal = stageMedal;
                }
            }
        }

        MedalType = medal;
        Blink(false);
    }

    public void SelectObj()
    {
        // Selection brightens the star sprite at intensity 2; UnSelectObj only turns the
        // brightness flag off.
        spStar.mBright = true;
        spStar.mIntensity = 2f;

        if (null != selectObject)
        {
            selectObject.gameObject.SetActive(true);
        }
    }

    public void UnSelectObj()
    {
        spStar.mBright = false;

        if (null == selectObject)
            return;

        selectObject.gameObject.SetActive(false);
    }

    private int tweenID = -1;
    private void ShineAnimation(UITexture texture)
    {
        // Builds a LeanTween sequence: show the texture, grow alpha and scale from 0 to 1 over
        // half of shineDelayTime, shrink back over the other half, then hide it.
        LTSeq sq = LeanTween.sequence();
        tweenID = sq.id;

        sq.append(() => { texture.gameObject.SetActive(true); });
        sq.append(LeanTween.value(gameObject, 0f, 1f, shineDelayTime * 0.5f).setOnUpdate((float value) => {
            texture.alpha = value;
            texture.transform.localScale = Vector3.one * value;
        }).setEase(LeanTweenType.linear));

        sq.append(LeanTween.value(gameObject, 1f, 0f, shineDelayTime * 0.5f).setOnUpdate((float value) => {
            texture.alpha = value;
            texture.transform.localScale = Vector3.one * value;
        }).setEase(LeanTweenType.linear));

        sq.append(() => 
        {
            if(null != texture)
            {
                texture.gameObject.SetActive(false);
            }
        });
    }

    public IEnumerator FlyingStar(Vector3 endPoint, float delayTime, System.Action onComplete)
    {
        // After delayTime, a temporary star sprite at shootImageDepth swells to shootCenterScale
        // over the first 40% of shootTime, shrinks back over the remaining 60%, and follows a
        // curve to endPoint.
        yield return new WaitForSeconds(delayTime);

        GameObject starObject = new GameObject();
        if(null != starObject)
        {
            starObject.name = "StarImage";
            starObject.transform.parent = this.transform;
            starObject.transform.localPosition = Vector3.zero;
            starObject.transform.localScale = Vector3.one;

            UISprite sprite = starObject.AddComponent<UISprite>();
            if(null != sprite)
            {
                sprite.atlas = spStar.atlas;
                sprite.spriteName = "Star_star1";
                sprite.MakePixelPerfect();
                sprite.depth = shootImageDepth;
            }

            LeanTween.scale(starObject, shootCenterScale, shootTime * 0.4f)
                    .setEase(LeanTweenType.easeInOutCubic)
                    .setOnComplete(() => {
                        LeanTween.scale(starObject, Vector3.one, shootTime * 0.6f);
                    });
            starObject.MoveWithDrawingCurve(endPoint, sineCurvePower, sineCurvePower, shootTime, LeanTweenType.easeInOutQuad, 90f, () => {
                // DestroyImmediate also removes the tail effect, which is parented under
                // starObject.
                GameObject.DestroyImmediate(starObject);

                if (onComplete != null) { onComplete(); }
            });
        }

        // The tail effect is created after the tweens start, as a child of the flying sprite.
        Instantiate<GameObject>(tailEffect, starObject.transform);
    }

    private void OnDestroy()
    {
        // Cancels the LeanTween tweens registered with this GameObject.
        LeanTween.cancel(gameObject);
    }
}
