/*
 * Pairs achievement string identifiers with the progress counts needed to earn them. The nested ID
 * and TargetCount classes declare the same thirty member names, so an achievement's identifier and
 * its target are found under one name. Nine groups come in three tiers of rising targets, such as
 * clearing 15, 150 and 300 stages, and three achievements have a single target of 1. All values
 * are static readonly fields rather than constants, so they are read at run time instead of being
 * copied into calling code when it compiles.
 */
namespace Momo
{
    public static class Achievement
    {
        /// <summary>
        /// Each field here must keep a same-named partner in TargetCount. Adding an identifier
        /// without its count leaves that achievement with no target to compare against.
        /// </summary>
        public static class ID
        {
            /// <summary>
            /// The transport tier runs 1, 3 and 7, the smallest targets of any three-tier group.
            /// </summary>
            public static readonly string FirstTransport                = "YOUR_ACHIEVEMENT_ID_FirstTransport";
            public static readonly string ThreeTransports               = "YOUR_ACHIEVEMENT_ID_ThreeTransports";
            public static readonly string SevenTransports               = "YOUR_ACHIEVEMENT_ID_SevenTransports";

            public static readonly string MakingRainbow10Times          = "YOUR_ACHIEVEMENT_ID_MakingRainbow10Times";
            public static readonly string MakingRainbow500Times         = "YOUR_ACHIEVEMENT_ID_MakingRainbow500Times";
            public static readonly string MakingRainbow5000Times        = "YOUR_ACHIEVEMENT_ID_MakingRainbow5000Times";

            public static readonly string BurstSpecialBlock50Times      = "YOUR_ACHIEVEMENT_ID_BurstSpecialBlock50Times";
            public static readonly string BurstSpecialBlock200Times     = "YOUR_ACHIEVEMENT_ID_BurstSpecialBlock200Times";
            public static readonly string BurstSpecialBlock2000Times    = "YOUR_ACHIEVEMENT_ID_BurstSpecialBlock2000Times";

            /// <summary>
            /// This group starts at a single occurrence, then rises to 25 and 100.
            /// </summary>
            public static readonly string BurstDoubleRainbow            = "YOUR_ACHIEVEMENT_ID_BurstDoubleRainbow";
            public static readonly string BurstDoubleRainbow25Times     = "YOUR_ACHIEVEMENT_ID_BurstDoubleRainbow25Times";
            public static readonly string BurstDoubleRainbow100Times    = "YOUR_ACHIEVEMENT_ID_BurstDoubleRainbow100Times";

            /// <summary>
            /// These stage targets of 15, 150 and 300 are counts of cleared stages, matching the
            /// values in TargetCount.
            /// </summary>
            public static readonly string ClearStage15                  = "YOUR_ACHIEVEMENT_ID_ClearStage15";
            public static readonly string ClearStage150                 = "YOUR_ACHIEVEMENT_ID_ClearStage150";
            public static readonly string ClearStage300                 = "YOUR_ACHIEVEMENT_ID_ClearStage300";

            public static readonly string ClearBonusStage               = "YOUR_ACHIEVEMENT_ID_ClearBonusStage";
            public static readonly string ClearBonusStage5Times         = "YOUR_ACHIEVEMENT_ID_ClearBonusStage5Times";
            public static readonly string ClearBonusStage20Times        = "YOUR_ACHIEVEMENT_ID_ClearBonusStage20Times";

            public static readonly string UseBooster5Times              = "YOUR_ACHIEVEMENT_ID_UseBooster5Times";
            public static readonly string UseBooster50Times             = "YOUR_ACHIEVEMENT_ID_UseBooster50Times";
            public static readonly string UseBooster500Times            = "YOUR_ACHIEVEMENT_ID_UseBooster500Times";

            public static readonly string UseStageItem5Times            = "YOUR_ACHIEVEMENT_ID_UseStageItem5Times";
            public static readonly string UseStageItem50Times           = "YOUR_ACHIEVEMENT_ID_UseStageItem50Times";
            public static readonly string UseStageItem500Times          = "YOUR_ACHIEVEMENT_ID_UseStageItem500Times";

            /// <summary>
            /// The block tiers grow tenfold and then a hundredfold: 1,000, then 10,000, then
            /// 1,000,000.
            /// </summary>
            public static readonly string RemoveThousandBlocks          = "YOUR_ACHIEVEMENT_ID_RemoveThousandBlocks";
            public static readonly string Remove10ThousandBlocks        = "YOUR_ACHIEVEMENT_ID_Remove10ThousandBlocks";
            public static readonly string RemoveMillionBlocks           = "YOUR_ACHIEVEMENT_ID_RemoveMillionBlocks";

            /// <summary>
            /// The last three identifiers stand alone with no higher tier, each paired with a
            /// target of 1.
            /// </summary>
            public static readonly string EnjoyConstellation            = "YOUR_ACHIEVEMENT_ID_EnjoyConstellation";

            public static readonly string RetryFailedStage              = "YOUR_ACHIEVEMENT_ID_RetryFailedStage";

            public static readonly string TakeTransportCollectionReward = "YOUR_ACHIEVEMENT_ID_TakeTransportCollectionReward";
        }

        /// <summary>
        /// Values are required counts. A tracked total meets a tier once it reaches the number
        /// stored under the same name.
        /// </summary>
        public static class TargetCount
        {
            /// <summary>
            /// A target of 1 means the achievement is earned on the first occurrence.
            /// </summary>
            public static readonly int FirstTransport = 1;
            public static readonly int ThreeTransports = 3;
            public static readonly int SevenTransports = 7;

            public static readonly int MakingRainbow10Times = 10;
            public static readonly int MakingRainbow500Times = 500;
            public static readonly int MakingRainbow5000Times = 5000;

            public static readonly int BurstSpecialBlock50Times = 50;
            public static readonly int BurstSpecialBlock200Times = 200;
            public static readonly int BurstSpecialBlock2000Times = 2000;

            /// <summary>
            /// BurstDoubleRainbow, ClearBonusStage and FirstTransport all open their groups at 1
            /// rather than at a larger first step.
            /// </summary>
            public static readonly int BurstDoubleRainbow = 1;
            public static readonly int BurstDoubleRainbow25Times = 25;
            public static readonly int BurstDoubleRainbow100Times = 100;

            public static readonly int ClearStage15 = 15;
            public static readonly int ClearStage150 = 150;
            public static readonly int ClearStage300 = 300;

            /// <summary>
            /// The bonus stage tiers are 1, 5 and 20 clears.
            /// </summary>
            public static readonly int ClearBonusStage = 1;
            public static readonly int ClearBonusStage5Times = 5;
            public static readonly int ClearBonusStage20Times = 20;

            public static readonly int UseBooster5Times = 5;
            public static readonly int UseBooster50Times = 50;
            public static readonly int UseBooster500Times = 500;

            public static readonly int UseStageItem5Times = 5;
            public static readonly int UseStageItem50Times = 50;
            public static readonly int UseStageItem500Times = 500;

            /// <summary>
            /// These block counts are stored as int. The largest, 1,000,000, is well inside the int
            /// range.
            /// </summary>
            public static readonly int RemoveThousandBlocks = 1000;
            public static readonly int Remove10ThousandBlocks = 10000;
            public static readonly int RemoveMillionBlocks = 1000000;

            /// <summary>
            /// Each single-tier achievement below shares the same target of 1.
            /// </summary>
            public static readonly int EnjoyConstellation = 1;

            public static readonly int RetryFailedStage = 1;

            public static readonly int TakeTransportCollectionReward = 1;


        }
    }

}
