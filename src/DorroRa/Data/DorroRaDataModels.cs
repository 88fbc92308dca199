using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Newtonsoft.Json;
using DorroRa.Util;

namespace DorroRa.Data
{
    /// <summary>
    /// 쥬얼 상품
    /// </summary>
    public struct JewelProduct
    {
        /// <summary>
        /// 상품 id
        /// </summary>
        public string productId { get; set; }

        /// <summary>
        /// 쥬얼 플러스 이벤트 해당 상품 여부
        /// </summary>
        public bool onJewelPlusEvent { get; set; }

        /// <summary>
        /// 쥬얼 갯수
        /// </summary>
        public int jewelCount { get; set; }

        /// <summary>
        /// 기본(원본) 쥬얼 갯수
        /// </summary>
        public int orgJewelCount { get; set; }

        /// <summary>
        /// 보너스 쥬얼 비율
        /// </summary>
        public int bonusRate { get; set; }

        /// <summary>
        /// 가장 인기있는 상품 여부
        /// </summary>
        public bool isMostPopular { get; set; }

        /// <summary>
        /// 가장 가성비 높은 상품 여부
        /// </summary>
        public bool isBestValue { get; set; }
    }

    /// <summary>
    /// 쥬얼 상점 진입 응답
    /// </summary>
    public class EnterJewelShop
    {
        /// <summary>
        /// Identifies the shop this response was built for; it sits beside the product lists and is
        /// read alongside them.
        /// </summary>
        public int shopId;
        public int packageId;

        /// <summary>
        /// The lists start empty rather than null, so a response whose JSON omits a list still
        /// enumerates as zero entries.
        /// </summary>
        public List<JewelPackageProduct> packageProductList { get; set; } = new List<JewelPackageProduct>();
        /// <summary>
        /// Product ids the user has already bought, kept as plain strings so they can be matched
        /// against productId values in the lists above.
        /// </summary>
        public List<string> buyedProductIdList { get; set; } = new List<string>();
        /// <summary>
        /// Each entry is a struct, so changing an element means reading it out, editing the copy
        /// and writing it back by index.
        /// </summary>
        public List<JewelProduct> jewelProductList { get; set; } = new List<JewelProduct>();
    }

    /// <summary>
    /// 맵 별 랭킹 정보
    /// </summary>
    public struct StageScoreRanking
    {
        /// <summary>
        /// 유저 아이디
        /// </summary>
        public string userID { get; set; }

        /// <summary>
        /// 점수
        /// </summary>
        public int score { get; set; }

        /// <summary>
        /// 순위
        /// </summary>
        public int ranking { get; set; }

        /// <summary>
        /// 트랜스포트 아이디
        /// </summary>
        public int transportID { get; set; }

        /// <summary>
        /// 하트 선물을 받았는가?
        /// </summary>
        public bool alreadyGiftHeart { get; set; }
    }

    /// <summary>
    /// Returned together with the update notice so the reward item can be shown only when
    /// isOpenUpdateNotice is true.
    /// </summary>
    public struct UpdateNoticeReward
    {
        /// <summary>
        /// 앱스토어에서 버전업이 되었고 업데이트 할 버전이 있을 때만 확인되는 공지
        /// </summary>
        public bool isOpenUpdateNotice { get; set; }

        /// <summary>
        /// 리워드 아이템 타입
        /// </summary>
        public Item rewardItem { get; set; }
    }

    /// <summary>
    /// Marked serializable so the reward list can round-trip through Unity serialization as well as
    /// JSON parsing.
    /// </summary>
    [System.Serializable]
    public struct AttendanceV1EventReward
    {
        /// <summary>
        /// Sequence number of the attendance event this reward belongs to.
        /// </summary>
        public int eventSeq { get; set;  }

        /// <summary>
        /// 보상 아이템 정보
        /// </summary>
        public ItemId rewardItemId { get; set; }

        /// <summary>
        /// 보상 개수
        /// </summary>
        public int rewardItemCount { get; set; }
    }

    /// <summary>
    /// 출석 이벤트 정보 조회 응답을 DataModel로 변경한 것.
    /// 서버에는 동일한 구조가 없으며 JSON파싱으로 생성되는 객체이다.
    /// </summary>
    [System.Serializable]
    public struct GetAttendanceEventInfo
    {
        /// <summary>
        /// 출석 보상 아이템 목록
        /// </summary>
        public List<AttendanceV1EventReward> rewardItemList { get; set; }

        /// <summary>
        /// 연속 출석 구매 여부
        /// </summary>
        public bool attendanceEventShop { get; set; }

        /// <summary>
        /// 현재 출석 일수
        /// </summary>
        public int currentDaily { get; set; }

        /// <summary>
        /// 연속 출석 보상 쥬얼 개수
        /// </summary>
        public int buyContinueJewelCount { get; set; }
    }

    /// <summary>
    /// 친구 정보
    /// </summary>
    public struct FriendInfo
    {
        /// <summary>
        /// 유저 번호이자 PK, 외부 노출용
        /// </summary>
        public string userNo { get; set; }

        /// <summary>
        /// 레포출 아이템 ID
        /// </summary>
        public int repoCarItemId { get; set; }
        
        /// <summary>
        /// 스테이지 번호
        /// </summary>
        public int clearStageNo { get; set; }

        /// <summary>
        /// 접속시간(msec)
        /// </summary>
        public long lastLoginMSec { get; set; }
    }

    /// <summary>
    /// 공지 No리스트(Notice/Seq)
    /// </summary>
    public class GetNoticeList
    {
    }

    /// <summary>
    /// Profile snapshot of a user; being a struct, it is copied on assignment and edits to a copy
    /// do not reach the stored value.
    /// </summary>
    public struct UserProfile
    {
        /// <summary>
        /// 유저 고유 번호
        /// </summary>
        public string userId { get; set; }

        /// <summary>
        /// 레포출 아이템 ID
        /// </summary>
        public int repoItemId { get; set; }

        /// <summary>
        /// 히스토리 스테이지 정보
        /// </summary>
        public int stageNo { get; set; }

        /// <summary>
        /// 보유 쥬얼 개수
        /// </summary>
        public int jewelCount { get; set; }

        /// <summary>
        /// 보유 코인 개수
        /// </summary>
        public int coinCount { get; set; }
    }

    /// <summary>
    /// 공지사항 정보
    /// </summary>
    public struct NoticeInfo
    {
        /// <summary>
        /// 공지 일련번호
        /// </summary>
        public int seq { get; set; }

        /// <summary>
        /// 이동될 인터넷 주소
        /// </summary>
        public string linkUrl { get; set; }

        /// <summary>
        /// 배너 이미지 URL
        /// </summary>
        public string bannerUrl { get; set; }
    }

    /// <summary>
    /// Log record for one change in an item's free and charged counts; fields are private with
    /// SerializeField so Unity can serialize them while callers go through the properties.
    /// </summary>
    [Serializable]
    public class ItemLog
    {
        /// <summary>
        /// Unity serializes only these backing fields, so renaming any of them drops values that
        /// were saved under the old name.
        /// </summary>
        [UnityEngine.SerializeField]
        private STAR_LogType logType;
        [UnityEngine.SerializeField]
        private long logDate;
        [UnityEngine.SerializeField]
        private ItemId itemId;
        [UnityEngine.SerializeField]
        private int beforeFreeCount;
        [UnityEngine.SerializeField]
        private int beforeChargedCount;
        [UnityEngine.SerializeField]
        private int afterFreeCount;
        [UnityEngine.SerializeField]
        private int afterChargedCount;
        [UnityEngine.SerializeField]
        private int stageNo;

        /// <summary>
        /// Record id; it has no backing field, so Unity serialization does not store it.
        /// </summary>
        public int id { get; set; }
        public STAR_LogType LogType { get { return this.logType; } set { this.logType = value; } }
        /// <summary>
        /// Conversion goes through DateUtil on every get and set, so the value read back is
        /// whatever the long round-trip keeps of the DateTime that was set.
        /// </summary>
        public DateTime LogDate { get { return DateUtil.FromUnixEpochTime(this.logDate); } set { this.logDate = DateUtil.FromUnixEpochTime(value); } }
        public ItemId ItemId { get { return this.itemId; } set { this.itemId = value; } }
        /// <summary>
        /// Before and after counts are kept separately for free and charged stock, so a log can
        /// show which pool changed.
        /// </summary>
        public int BeforeFreeCount { get { return this.beforeFreeCount; } set { this.beforeFreeCount = value; } }
        public int BeforeChargedCount { get { return this.beforeChargedCount; } set { this.beforeChargedCount = value; } }
        public int AfterFreeCount { get { return this.afterFreeCount; } set { this.afterFreeCount = value; } }
        public int AfterChargedCount { get { return this.afterChargedCount; } set { this.afterChargedCount = value; } }
        public int StageNo { get { return this.stageNo; } set { this.stageNo = value; } }
    }



    /// <summary>
    /// Log record for one stage play, built the same way: SerializeField backing fields with public
    /// wrappers.
    /// </summary>
    [Serializable]
    public class StageLog
    {
        /// <summary>
        /// 스테이지 로그 타입.
        /// </summary>
        [UnityEngine.SerializeField]
        private STAR_LogType logType;

        /// <summary>
        /// 스테이지 진행영역 번호.
        /// </summary>
        [UnityEngine.SerializeField]
        private int zoneNo;

        /// <summary>
        /// 스테이지 번호.
        /// </summary>
        [UnityEngine.SerializeField]
        private int stageNo;

        /// <summary>
        /// 플레이 점수.
        /// </summary>
        [UnityEngine.SerializeField]
        private int playScore;

        /// <summary>
        /// 플레이 시작 시각.
        /// </summary>
        [UnityEngine.SerializeField]
        private long playStartDate;

        /// <summary>
        /// 플레이 종료 시각.
        /// </summary>
        [UnityEngine.SerializeField]
        private long playEndDate;

        /// <summary>
        /// StageClearData.
        /// </summary>
        [UnityEngine.SerializeField]
        private StageClearGrade clearGrade;

        /// <summary>
        /// 플레이 이동거리.
        /// </summary>
        [UnityEngine.SerializeField]
        private int moveCount;

        /// <summary>
        /// 스테이지 재도전 횟수.
        /// </summary>
        [UnityEngine.SerializeField]
        private int continueCount;

        /// <summary>
        /// 레포출카 아이템 ID.
        /// </summary>
        [UnityEngine.SerializeField]
        private int transportId;

        /// <summary>
        /// 사용 아이템 목록.
        /// </summary>
        [UnityEngine.SerializeField]
        private List<ItemId> usedItemIds;

        /// <summary>
        /// 스테이지 실패 시, 미션 목표 달성수.
        /// </summary>
        [UnityEngine.SerializeField]
        private List<DorroRa.Service.Contents.FailMissionInfo> missionInfoes;


        /// <summary>
        /// Id.
        /// </summary>
        public int id { get; set; }

        /// <summary>
        /// 스테이지 로그 타입.
        /// </summary>
        public STAR_LogType LogType { get { return this.logType; } set { this.logType = value; } }

        /// <summary>
        /// 스테이지 진행영역 Id.
        /// </summary>
        public int ZoneNo { get { return this.zoneNo; } set { this.zoneNo = value; } }

        /// <summary>
        /// 스테이지 번호.
        /// </summary>
        public int StageNo { get { return this.stageNo; } set { this.stageNo = value; } }

        /// <summary>
        /// 플레이 점수.
        /// </summary>
        public int PlayScore { get { return this.playScore; } set { this.playScore = value; } }

        /// <summary>
        /// 플레이 시작 시각.
        /// </summary>
        public DateTime PlayStartDate { get { return DateUtil.FromUnixEpochTime(this.playStartDate); } set { this.playStartDate = DateUtil.FromUnixEpochTime(value); } }

        /// <summary>
        /// 플레이 종료 시각.
        /// </summary>
        public DateTime PlayEndDate { get { return DateUtil.FromUnixEpochTime(this.playEndDate); } set { this.playEndDate = DateUtil.FromUnixEpochTime(value); } }

        /// <summary>
        /// StageClearData.
        /// </summary>
        public StageClearGrade ClearGrade { get { return this.clearGrade; } set { this.clearGrade = value; } }

        /// <summary>
        /// 플레이 이동거리.
        /// </summary>
        public int MoveCount { get { return this.moveCount; } set { this.moveCount = value; } }

        /// <summary>
        /// 스테이지 재도전 횟수.
        /// </summary>
        public int ContinueCount { get { return this.continueCount; } set { this.continueCount = value; } }

        /// <summary>
        /// 레포출카 아이템 ID.
        /// </summary>
        public int TransportId { get { return this.transportId; } set { this.transportId = value; } }

        /// <summary>
        /// 사용 아이템 목록.
        /// </summary>
        public List<ItemId> UsedItemIds { get { return this.usedItemIds; } set { this.usedItemIds = value; } }

        /// <summary>
        /// 스테이지 실패 시, 미션 목표 달성수.
        /// </summary>
        public List<DorroRa.Service.Contents.FailMissionInfo> MissionInfoes { get { return this.missionInfoes; } set { this.missionInfoes = value; } }

        /// <summary>
        /// Nested type, separate from the FailMissionInfo list that MissionInfoes uses.
        /// </summary>
        [Serializable]
        public class MissionInfo
        {
            /// <summary>
            /// 미션 타입.
            /// </summary>
            private int missionType;

            /// <summary>
            /// 수행수.
            /// </summary>
            private int missionCount;

            /// <summary>
            /// The backing fields carry no SerializeField attribute, so Unity serialization does
            /// not save these two values.
            /// </summary>
            public int MissionType { get { return this.missionType; } set { this.missionType = value; } }
            public int MissionCount { get { return this.missionCount; } set { this.missionCount = value; } }
        }
    }

    /// <summary>
    /// Log record for progress on an achievement, with the time kept as a Unix epoch long.
    /// </summary>
    [Serializable]
    public class AchievementLog
    {
        /// <summary>
        /// 도전과제 로그 타입.
        /// </summary>
        [UnityEngine.SerializeField]
        private STAR_LogType logType;

        /// <summary>
        /// 도전과제 ID.
        /// </summary>
        [UnityEngine.SerializeField]
        private int achievementId;

        /// <summary>
        /// 도전과제 달성수.
        /// </summary>
        [UnityEngine.SerializeField]
        private int achievementCount;

        /// <summary>
        /// 달성 날짜.
        /// </summary>
        [UnityEngine.SerializeField]
        private long logDate;

        /// <summary>
        /// Record id; it has no backing field, so Unity serialization does not store it.
        /// </summary>
        public int id { get; set; }
        public STAR_LogType LogType { get { return this.logType; } set { this.logType = value; } }
        public int AchievementId { get { return this.achievementId; } set { this.achievementId = value; } }
        public int AchievementCount { get { return this.achievementCount; } set { this.achievementCount = value; } }
        /// <summary>
        /// LogDate goes through DateUtil epoch conversion on every get and set, as in the other log
        /// types.
        /// </summary>
        public DateTime LogDate { get { return DateUtil.FromUnixEpochTime(this.logDate); } set { this.logDate = DateUtil.FromUnixEpochTime(value); } }
    }
}
