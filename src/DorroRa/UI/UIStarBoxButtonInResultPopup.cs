/*
 * Plays the result-popup sequence that flies star tokens into the star box and counts up its point
 * label. SetData (newly earned medals) or SetPlusData (a count of gold stars) fills two queues,
 * one medal type and one point per star. OnStarBoxEventStart then shoots one pooled copy of the
 * matching StarPointList prefab every shootDelayTime and starts the label count after shootTime.
 * Each arriving star fires the box's Add animator trigger. The stored callback runs once, when the
 * queue is empty and the box animation has ended, guarded by isFinished.
 */
using System;
using System.Collections.Generic;
using DorroRa.Data;
using DorroRa.Service;
using UnityEngine;

namespace DorroRa.UI
{
    public class UIStarBoxButtonInResultPopup : UIStarBoxButton
    {
        public enum StarType
        {
            BRONZE,
            SILVER,
            GOLD
        }

        /// <summary>
        /// Indexed by medal type, so it needs an entry for each StarType value: 0 bronze, 1 silver,
        /// 2 gold.
        /// </summary>
        public GameObject[] StarPointList;
        public Transform AddStarTR;
        public GameObject AddStarEffect;

        /// <summary>
        /// Pooled star wrapper. It holds its own inactive copy of the given prefab, created under
        /// parent, so every entry has a separate GameObject.
        /// </summary>
        public class StarPointObject
        {
            public GameObject obj;
            public bool isUsing;

            public StarPointObject(GameObject prefab, Transform parent)
            {
                obj = GameObject.Instantiate(prefab, parent);
                obj.SetActive(false);
            }

            public GameObject Use(Vector3 pos)
            {
                if (null != obj)
                {
                    obj.transform.position = pos;
                    obj.transform.localRotation = Quaternion.identity;
                    obj.transform.localScale = Vector3.one;
                    this.isUsing = true;
                }

                return obj;
            }

            public bool IsUsing()
            {
                return isUsing;
            }

            public void Return()
            {
                this.isUsing = false;
                if (null != obj)
                {
                    obj.SetActive(false);
                }
            }
        }

        /// <summary>
        /// A grow-on-demand pool of StarPointObject copies of a single prefab, all created under
        /// one parent.
        /// </summary>
        public class StarPointObjectList
        {
            private GameObject Prefab;
            private Transform Parent;
            public List<StarPointObject> list = new List<StarPointObject>();

            public StarPointObjectList(GameObject prefab, Transform parent, int initCount = 1)
            {
                Prefab = prefab;
                Parent = parent;

                list.Clear();
                AddObject(initCount);
            }

            /// <summary>
            /// Hands back the first entry that is not in use; the entry is marked as used only by a
            /// later Use call, so callers must call Use before asking again. With no free entry it
            /// adds one more, and it returns null if the prefab is null.
            /// </summary>
            public StarPointObject GetObject()
            {
                foreach (StarPointObject obj in list)
                {
                    if (obj != null && !obj.IsUsing())
                    {
                        return obj;
                    }
                }

                if (AddObject())
                {
                    return list[list.Count - 1];
                }

                return null;
            }

            public bool AddObject(int count = 1)
            {
                if (Prefab == null)
                {
                    return false;
                }

                for (int i = 0; i < count; i++)
                {
                    list.Add(new StarPointObject(Prefab, Parent));
                }

                return true;
            }

            public void ReturnAll()
            {
                foreach (StarPointObject target in list)
                {
                    if (target != null)
                    {
                        target.Return();
                    }
                }
            }
        }

        /// <summary>
        /// Parallel queues, each star queues one medal type and one point of 1.
        /// </summary>
        private Queue<int> addMedalList = new Queue<int>();
        private Queue<int> addStarPointList = new Queue<int>();
        /// <summary>
        /// One pool per medal type, created on first need and kept for the life of the component.
        /// </summary>
        private Dictionary<int, StarPointObjectList> StarPointPool = new Dictionary<int, StarPointObjectList>();

        private LeanTweenType shootType = LeanTweenType.easeInOutQuad;
        private float distancePerSec = 1f;
        /// <summary>
        /// Delay before the label count starts, and reset by StarEvent to the flight time of the
        /// most recent star.
        /// </summary>
        private float shootTime = 0.6f;
        private float shootDelayTime = 0.1f;
        private float angleZOfSineCurve = -60f;

        protected override bool IsLobby => false;

        private Action onFinishedCallback;
        private bool isFinished;

        private Action<int> onMoveStarToBoxCallback;
        private int prevStarPoint;
        private int addStarCount;
        private bool isEventEnable;
        /// <summary>
        /// Passed as both curve amounts to MoveWithDrawingCurve.
        /// </summary>
        private float sineCurvePower;
        private bool isPlayBoxAni;
        private bool startBoxAnimator;


        protected override void OnAwake()
        {
            StarPointPool.Clear();
            Init();
        }

        /// <summary>
        /// Hides the button and the add effect, clears the sequence flags and returns every pooled
        /// star, so a reused popup starts clean.
        /// </summary>
        public void Init()
        {
            this.SetActive(false);
            this.EnableButton(false);
            if (AddStarEffect != null)
            {
                AddStarEffect.SetActive(false);
            }

            this.isFinished = false;
            isPlayBoxAni = false;
            startBoxAnimator = false;
            foreach (KeyValuePair<int, StarPointObjectList> pair in StarPointPool)
            {
                if (pair.Value != null)
                {
                    pair.Value.ReturnAll();
                }
            }
        }

        /// <summary>
        /// prevStarPoint is the inventory count minus the stars just rewarded, so the box first
        /// shows the value before this result. Example: 12 in the inventory with 3 rewarded starts
        /// the box at 9.
        /// </summary>
        public void SetData(int alreadyMedalType, int clearMedalType, int rewardedStarPointCount = 0)
        {
            this.shootType = LeanTweenType.easeInBack;
            this.onMoveStarToBoxCallback = null;

            this.isFinished = false;
            this.isPlayBoxAni = false;
            this.startBoxAnimator = false;

            //현재 보유중인 별 포인트
            this.prevStarPoint = GameService.Inventory[ItemId.StarPoint].Count - rewardedStarPointCount;
            Logger.Log("UIStarBoxButtonInResultPopup SetData:" + this.prevStarPoint);
            SetStarBox(this.prevStarPoint, GameService.Inventory.MaxStarPoint, false);

            addMedalList.Clear();
            addStarPointList.Clear();
            foreach (GameObject t in StarPointList)
            {
                if (t != null)
                {
                    t.SetActive(false);
                }
            }

            // One star for each medal between the old and new grade. Example: already 0 and
            // cleared 2 queues types 0 and 1, two stars in all; no improvement queues none.
            if (clearMedalType > alreadyMedalType)
            {
                for (int type = alreadyMedalType; type < clearMedalType; type++)
                {
                    if (!StarPointPool.ContainsKey(type))
                    {
                        StarPointPool.Add(type, new StarPointObjectList(StarPointList[type], AddStarTR));
                    }

                    this.addMedalList.Enqueue(type);

                    this.addStarPointList.Enqueue(1);
                    StarPointList[type].SetActive(true);
                }
            }

            // Counts stars still to reach the box; OnEventAddStarEnter lowers it.
            addStarCount = addMedalList.Count;
        }

        /// <summary>
        /// Queues starPointCont gold stars. The gold pool starts with 10 copies so that bursts
        /// seldom need to grow it.
        /// </summary>
        public void SetPlusData(int starPointCont, Action<int> onMoveStarToBox = null)
        {
            this.shootType = LeanTweenType.easeInOutQuad;
            this.onMoveStarToBoxCallback = onMoveStarToBox;
            this.isFinished = false;
            this.isPlayBoxAni = false;
            this.startBoxAnimator = false;

            this.addMedalList.Clear();
            this.addStarPointList.Clear();

            int type = (int) UIStarBoxButtonInResultPopup.StarType.GOLD;

            if (!StarPointPool.ContainsKey(type))
            {
                StarPointPool.Add(type, new StarPointObjectList(StarPointList[type], AddStarTR, 10));
            }

            for (int i = 0; i < starPointCont; i++)
            {

                this.addMedalList.Enqueue(type);
                this.addStarPointList.Enqueue(1);
            }

            addStarCount = addMedalList.Count;
        }

        /// <summary>
        /// Enabled only while this is active and the starting points are below the maximum; the
        /// button stays disabled while the event can run.
        /// </summary>
        public bool IsEventEnable()
        {
            isEventEnable = this.isActiveAndEnabled && prevStarPoint < GameService.Inventory.MaxStarPoint;
            this.EnableButton(!isEventEnable);
            return isEventEnable;
        }

        /// <summary>
        /// Called once the last star has been launched. Finishing waits for the box animation if
        /// one is playing, and it only happens here if the animator has started.
        /// </summary>
        private void StarBoxEventEnd()
        {
            this.isFinished = true;
            addStarCount = 0;
            if (startBoxAnimator && !isPlayBoxAni)
            {
                OnFinished();
            }
        }

        public void UpdataStarBoxPoint()
        {
            SetStarBox(GameService.Inventory[ItemId.StarPoint].Count, GameService.Inventory.MaxStarPoint);
        }

        /// <summary>
        /// The isFinished check makes the callback run at most once per sequence, and it is cleared
        /// afterwards.
        /// </summary>
        void OnFinished()
        {
            if (this.isFinished)
            {
                this.isFinished = false;
                Logger.Log("UIStarBoxButtonInResultPopup StarBoxEvent OnFinished ");
                if (onFinishedCallback != null)
                {
                    onFinishedCallback();
                }

                onFinishedCallback = null;
            }
        }

        public void OnStarBoxEventStart(Action onNext)
        {
            isPlayBoxAni = false;
            startBoxAnimator = false;
            // Stops the delayed steps of an earlier run, so two sequences do not dequeue from the
            // same queues.
            this.StopAllCoroutines();
            onFinishedCallback = onNext;

            Logger.Log("UIStarBoxButtonInResultPopup OnStarBoxEventStart:" + addMedalList.Count);
            // An empty queue finishes at once with no animation.
            if (addMedalList.IsNullOrEmpty())
            {
                isFinished = true;
                OnFinished();
                return;
            }

            StarBoxEvent(StarBoxEventEnd);
            // shootTime is read after StarBoxEvent has launched the first star and recomputed it,
            // so the label count starts about when that star arrives.
            StartCoroutine(WaitDelay(shootTime, () => { StarBoxPointEvent(null); }));
        }

        /// <summary>
        /// Launches one star, then schedules itself shootDelayTime later until the queue is empty.
        /// The callback receives how many stars remain. Example: 3 queued stars launch at 0, 0.1
        /// and 0.2 seconds.
        /// </summary>
        private void StarBoxEvent(Action onNext = null)
        {
            if (addMedalList.IsNullOrEmpty())
            {
                if (onNext != null)
                {
                    onNext();
                }
            }
            else
            {
                int curAddStarType = addMedalList.Dequeue();
                if (onMoveStarToBoxCallback != null)
                {
                    onMoveStarToBoxCallback(addMedalList.Count);
                }

                GameObject copy_starObj = StarPointList[curAddStarType];
                StarPointObject star = CopyStar(curAddStarType, copy_starObj);
                if (star != null)
                {
                    StarEvent(star, copy_starObj.transform.position, () => { PlayStarBoxEffect(); });
                }

                StartCoroutine(WaitDelay(shootDelayTime,
                    () => StarBoxEvent(onNext)));
            }
        }

        /// <summary>
        /// Runs the label count and the progress animation together. Each point takes 0.06 seconds,
        /// so 3 points give a 0.18 second progress run.
        /// </summary>
        private void StarBoxPointEvent(Action onNext = null)
        {
            int addStarPointCount = addStarPointList.Count;

            if (addStarPointCount <= 0)
            {
                if (onNext != null)
                {
                    onNext();
                }
            }
            else
            {
                float delay = 0.06f;
                StarCountLabelAnimation(delay);
                StarProgressAnimation(addStarPointCount, addStarPointCount * delay, onNext);
            }
        }

        /// <summary>
        /// Takes one queued point every delay seconds and adds it to curPoint until the queue is
        /// empty.
        /// </summary>
        void StarCountLabelAnimation(float delay)
        {
            if (!addStarPointList.IsNullOrEmpty())
            {
                StartCoroutine(WaitDelay(delay, () =>
                {
                    curPoint += addStarPointList.Dequeue();
                    SetLabelStarCount(curPoint, maxPoint);
                    StarCountLabelAnimation(delay);
                }));
            }
        }

        //사용자 정의 
        int GetMedalPoint(int medalType)
        {
            // Returns the single configured point value for that grade; any other value gives 0.
            switch ((StageClearGrade) medalType)
            {
                case StageClearGrade.Bronze:
                    return GlobalSetting.Instance.starbox.bronze_clear_point;
                case StageClearGrade.Silver:
                    return GlobalSetting.Instance.starbox.silver_clear_point;
                case StageClearGrade.Gold:
                    return GlobalSetting.Instance.starbox.gold_clear_point;
            }

            return 0;
        }

        /// <summary>
        /// Adds up all grades up to and including the given one. Example: Silver gives
        /// bronze_clear_point plus silver_clear_point.
        /// </summary>
        int GetClearPoint(StageClearGrade clearMedal)
        {
            int point = 0;
            if (clearMedal >= StageClearGrade.Bronze)
            {
                point += GlobalSetting.Instance.starbox.bronze_clear_point;
            }

            if (clearMedal >= StageClearGrade.Silver)
            {
                point += GlobalSetting.Instance.starbox.silver_clear_point;
            }

            if (clearMedal >= StageClearGrade.Gold)
            {
                point += GlobalSetting.Instance.starbox.gold_clear_point;
            }

            return point;
        }

        /// <summary>
        /// Places the pooled copy at the source star and returns it to the pool once its flight
        /// ends.
        /// </summary>
        void StarEvent(StarPointObject target, Vector3 pos, Action onComplete)
        {
            if (target != null)
            {
                StarEvent(target.Use(pos), () =>
                {
                    target.Return();
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                });
            }
        }

        void StarEvent(GameObject target, Action onComplete)
        {
            if (null != target)
            {
                target.SetActive(true);
                target.transform.localRotation = Quaternion.identity;
                target.transform.localScale = Vector3.one;

                // Flight time grows with distance. At 1 unit per second, a star 0.6 units from
                // AddStarTR flies for 0.6 seconds.
                float distance = Vector3.Distance(target.transform.position, this.AddStarTR.position);
                shootTime = distance * (1f / distancePerSec);
                target.MoveWithDrawingCurve(this.AddStarTR.position, sineCurvePower, sineCurvePower, this.shootTime, this.shootType, angleZOfSineCurve, () =>
                {
                    target.SetActive(false);

                    if (onComplete != null)
                    {
                        onComplete();
                    }
                });
            }
        }

        void PlayStarBoxEffect()
        {
            AudioController.Play("SFX_UI_Star_3");
            // The sound plays for each star, but the Add trigger only fires while the box
            // animation is not already running.
            if (StarBoxAnimator != null && !isPlayBoxAni)
            {
                StarBoxAnimator.SetTrigger(AnimatorParam.Add.ToString());
            }
        }

        protected override void OnOpenBox(List<Data.Item> items)
        {
            ShowStarBox(false);
            // The reward popup is held back in onOpenRewardPopup rather than opened now.
            onOpenRewardPopup = () => { base.OnOpenBox(items); };
        }

        protected override void OnAcceptStarResponse(Service.Contents.OpenStarChest content)
        {
            base.OnAcceptStarResponse(content);
        }

        /// <summary>
        /// This sequence counts a star as landed when the Add animation begins; after
        /// StarBoxEventEnd has zeroed the count it can go negative.
        /// </summary>
        protected override void OnEventAddStarEnter()
        {
            addStarCount--;
            this.isPlayBoxAni = true;
            startBoxAnimator = true;
        }

        protected override void OnEventAddStarExit()
        {
            this.isPlayBoxAni = false;
            // Once no stars remain, the end of the animation completes the sequence.
            if (addStarCount <= 0)
            {
                OnFinished();
            }
        }


        /// <summary>
        /// Makes the type's pool on first use from the given prefab; returns null when there is no
        /// prefab.
        /// </summary>
        private StarPointObject CopyStar(int starType, GameObject copyTarget)
        {
            if (copyTarget == null)
            {
                return null;
            }

            if (!StarPointPool.ContainsKey(starType))
            {
                StarPointPool.Add(starType, new StarPointObjectList(copyTarget, AddStarTR));
            }

            return StarPointPool[starType].GetObject();
        }
    }
}
