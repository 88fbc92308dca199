using UnityEngine;

/// <summary>
/// Each nested class holds the animation names for one screen, so the same string can appear in
/// several classes. A rename has to match the name inside the skeleton data; these names are not
/// checked when the code compiles.
/// </summary>
public static class SpineAnimationNames
{
    public static class InGame
    {
        /// <summary>
        /// 대기 1
        /// </summary>
        public static readonly string Idle1 = "idle1";

        /// <summary>
        /// 대기 2
        /// </summary>
        public static readonly string Idle2 = "idle2";

        /// <summary>
        /// 완료
        /// </summary>
        public static readonly string MissionClear = "clear";

        /// <summary>
        /// 기본 콤보 컷신
        /// </summary>
        public static readonly string Combo = "combo";

        /// <summary>
        /// 2턴 엎어침.
        /// 초기에 컷신이 있던걸 텀 제작 중 제거한것으로 추측하기에, 텀을 봐도 딱히 아쉽지 않을 것 같아 재생하지 않는 방법도 고려해봐야함.
        /// </summary>
        public static readonly string Combo1 = "combo1";

        /// <summary>
        /// 3차까지 달성했을때 컷신. 3턴 남았을 때 사용할 예정
        /// </summary>
        public static readonly string Combo3 = "combo2";

        /// <summary>
        /// 5차까지 달성했을 때 컷신. 2턴 남았을 때 사용할 예정
        /// </summary>
        public static readonly string Combo2 = "combo3";

        /// <summary>
        /// 화면 눌렀을 때 재생되는 초기 컷신 .
        /// </summary>
        public static readonly string Touch = "touch";

        /// <summary>
        /// 미션 실패
        /// </summary>
        public static readonly string MissionFail = "move0";

        /// <summary>
        /// 초읽기 때 긴장한 표정
        /// </summary>
        public static readonly string Nervous = "move5";
    }

    public static class Popup
    {
        /// <summary>
        /// The popup clips carry a "pop_" prefix, so they stay separate from the InGame clip named
        /// "clear".
        /// </summary>
        public static readonly string MissionClear = "pop_clear";
        public static readonly string MissionFail = "pop_fail";
    }

    public static class Lobby
    {
        /// <summary>
        /// These share their strings with InGame.Idle1 and InGame.Idle2. Renaming one field leaves
        /// the other unchanged.
        /// </summary>
        public static readonly string Idle1 = "idle1";
        public static readonly string Idle2 = "idle2";

        /// <summary>
        /// 빨리 깨워줘
        /// </summary>
        public static readonly string Move5 = "5move";

        /// <summary>
        /// 도시록 블록 하트
        /// </summary>
        public static readonly string Bad = "bad";

        /// <summary>
        /// 스테이지 깸
        /// </summary>
        public static readonly string Clear = "clear";

        /// <summary>
        /// 스테이지 못깸
        /// </summary>
        public static readonly string Fail = "fail";

        /// <summary>
        /// 구름블록 하트
        /// </summary>
        public static readonly string Good = "good";

        /// <summary>
        /// 눈깜빡임
        /// </summary>
        public static readonly string CloseEye = "closeEye";
    }
}
