/*
 * Shows floating score text using objects taken from a pool. Initialize stores the pool. Show
 * takes a popup from it, places it above the given point, sets the text and colors, plays its
 * animation, and returns the popup to the pool after the clip length. LateUpdate copies the
 * serialized _textAlpha to both the text and its outline, so animating that field fades both, and
 * ExecuteInEditMode makes this run in the editor too.
 */
using DorroRa.InGame;
using UnityEngine;
using Momo;

/// <summary>
/// 점수 팝업
/// </summary>
[ExecuteInEditMode]
public class ScorePopup : MonoBehaviour {
    /// <summary>
    /// 점수 텍스트
    /// </summary>
    public  tk2dTextMesh ScoreText;

    /// <summary>
    /// 점수 외곽선
    /// </summary>
    public tk2dTextMeshDeco ScoreDeco;

    /// <summary>
    /// 애니메이션
    /// </summary>
    public Animation LinkedAnimation;

    /// <summary>
    /// 텍스트 투명도
    /// </summary>
    [SerializeField]
    float _textAlpha = 1f;

    #region Static
    /// <summary>
    /// Must be set through Initialize before Show is called.
    /// </summary>
    static Flyweights s_flyweights = null;

    /// <summary>
    /// Raises each popup 25 units on Y above the point it is given.
    /// </summary>
    static Vector3 s_popupOffset = new Vector3(0f, 25f, 0f);

    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="flyweight"></param>
    public static void Initialize(Flyweights flyweight) {
        s_flyweights = flyweight;
    }

    /// <summary>
    /// 점수 표시
    /// </summary>
    /// <param name="score"></param>
    /// <param name="sequence"></param>
    public static void Show(int score, Sequence sequence) {
        // Takes its position from the sequence's center point and its colors from the sequence's
        // category.
        Show(score.CommaString(), sequence.CenterPoint, sequence.category.ScorePopupColor(), sequence.category.ScorePopupOutlineColor());
    }

    public static GameObject Show(string scoreText, Vector3 position, Color textColor, Color outlineColor) {
        GameObject scoreObject = (GameObject)s_flyweights.Acquire("ScorePopup");

        var sp = scoreObject.GetComponent<ScorePopup>();
        sp.transform.position = position + s_popupOffset; // 보정
        sp.ScoreText.text = scoreText;
        sp.ScoreText.color = textColor;
        sp.ScoreDeco.Color = outlineColor;
        sp.LinkedAnimation.Play();

        // The popup goes back to the pool when its clip ends, so clip length decides how long it
        // stays visible.
        DelegationWorker.DriveCoroutineWaitForSeconds(sp.LinkedAnimation.clip.length, () => { s_flyweights.Release(scoreObject); });

        return scoreObject;
    }
    #endregion

    public void LateUpdate() {

        if (ScoreText != null) {
            // Only pushes the alpha when it differs from the text's current alpha.
            if (_textAlpha != ScoreText.color.a) {
                ScoreText.SetAlpha(_textAlpha);
                ScoreDeco.SetAlpha(_textAlpha);
            }
        }
    }
}
