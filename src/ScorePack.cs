/*
 * Animates the displayed score toward a target and maps it onto a grade progress bar with bronze,
 * silver and gold medals. SetScore only stores the target. Update eases the shown value toward it
 * each frame and pushes it to the InGameUIController's score text and bar. SetGrade supplies the
 * three thresholds that scale the bar, and Initialize resets the bar, the text and the stars.
 */
using UnityEngine;
using Momo;


public class ScorePack : MonoBehaviour {
    private Momo.InGameUIController _inGameUI;


    private const float progressWidth = 171;
    private const float bronzeValue = 0.15f;
    private const float silverValue = 0.5f;
    private const float goldValue = 0.85f;

	public int _gold;
	public int _silver;
	public int _bronze;

    private float _scoreDest;
    private float _scoreCur;
    private float _scoreSum;

    /// <summary>
    /// Set in Awake, so it refers to the most recently awakened ScorePack.
    /// </summary>
    public static ScorePack instance {get; private set;}

        private void Awake()
    {
        instance = this;

    }

    private void Start()
    {
        Initialize();
    }
		
    public void Initialize()
    {
        _inGameUI = FindObjectOfType(typeof(Momo.InGameUIController)) as Momo.InGameUIController;

		if (null == _inGameUI) {
            Logger.LogError("[ScorePack]nof found component <InGameUIController> in scene");
        }

        _inGameUI.ScoreGradeProgressBar.Value = 0.0f;

        _scoreSum = 0.0f;
        _scoreCur = 0.0f;

        _inGameUI.Texts.Score.text = "0";
        _inGameUI.HideScoreStar();
        
	}

    public void SetScore(int score)
    {
        _scoreDest = score;
    }

    private void Update()
    {
        if (_scoreDest != _scoreCur)
        {
            float grap = _scoreDest - _scoreCur;
			
			_scoreSum += grap;
            // _scoreSum stays ten times _scoreCur, so each frame closes 10% of the gap: going from
            // 0 toward 100, the shown score is 10, 19, 27.1 and so on.
            _scoreCur = _scoreSum * 0.1f;

            // Within 3 of the target, or whenever the score drops, it snaps to the target and sets
            // _scoreSum to keep the tenfold ratio.
            if (grap <= 3)
            {
                _scoreCur = _scoreDest;
                _scoreSum = _scoreDest * 10f;
            }

            UpdateProgress( (int)_scoreCur );
            SetCurScore( (int)_scoreCur );
        }
    }

    public void SetCurScore(int score)
    {
        _inGameUI.SetCurrentScore(score);
    }

    public void SetGrade(int gradeA, int gradeB, int gradeC)
    {
        _bronze = gradeA;
        _silver = gradeB;
		_gold = gradeC;
	}

    public virtual void UpdateProgress(int score)
    {
        float value = 0f;

        // The bar runs from 0 to 0.15 below bronze, from 0.15 to 0.5 up to silver and from 0.5 to
        // 0.85 up to gold. With grades 1000/2000/3000, a score of 1500 gives 0.15 + 0.35 × 0.5 =
        // 0.325.
        if (score < _bronze)
        {
            value = bronzeValue * score / _bronze;
        }
        else if (score < _silver)
        {
            _inGameUI.AppearMedal(_inGameUI.Images.ScoreStar.Bronze);
        
            value = bronzeValue + (silverValue - bronzeValue) * ((float)(score - _bronze) / (_silver - _bronze));
        }
        else if (score < _gold)
        {
            // Bronze is shown first when the score has jumped past it.
            if (!_inGameUI.Images.ScoreStar.Bronze.gameObject.activeSelf)
            {
                _inGameUI.AppearMedal(_inGameUI.Images.ScoreStar.Bronze);
            }
            _inGameUI.AppearMedal(_inGameUI.Images.ScoreStar.Silver);
            
            value = silverValue + (goldValue - silverValue) * ((float)(score - _silver) / (_gold - _silver));
        }
        else
        {
            if (!_inGameUI.Images.ScoreStar.Bronze.gameObject.activeSelf)
            {
                _inGameUI.AppearMedal(_inGameUI.Images.ScoreStar.Bronze);
            }
            if (!_inGameUI.Images.ScoreStar.Silver.gameObject.activeSelf)
            {
                _inGameUI.AppearMedal(_inGameUI.Images.ScoreStar.Silver);
            }
            _inGameUI.AppearMedal(_inGameUI.Images.ScoreStar.Gold);
        
            // Past gold, the bar gains the remaining 0.15 over a further 20% of gold: 3600 with
            // gold 3000 gives 0.85 + 0.15 × 600/600 = 1.0.
            value = goldValue + ((1f - goldValue)) * ((float)(score - _gold) / ((0.2f) * _gold));
            
        }
        
        _inGameUI.ScoreGradeProgressBar.Value = value;

        
    }

	public void OnMissionScore() {
	}

	public float GetProgressValue() {
        return _inGameUI.ScoreGradeProgressBar.Value;
    }
}
