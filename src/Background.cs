/*
 * Holds the in-game backdrop's mission board, turn board, mission anchor and score pack, and
 * moves, shows and hides them on request. Awake looks up the scene's InGameUIController, which the
 * turn highlight goes through. Initialize stops the boards' animations, puts them back at their
 * serialized start positions and initializes the score pack. After that, each show method plays a
 * board's animation only while the board still sits at its start position, or, for the score pack,
 * only while it is inactive. A second call therefore does nothing until the next reset. Score and
 * grade values are handed straight to ScorePack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Momo;
using DorroRa;


public class Background : MonoBehaviour {
        /// <summary>
        /// Awake only logs when the controller is missing, so HighlightTurn needs it to be present
        /// in the scene.
        /// </summary>
        private Momo.InGameUIController _inGameUI;

    [SerializeField]
    private GameObject _missionBoard;
    [SerializeField]
    private GameObject _turnBoard;
    [SerializeField]
    private ScorePack _scorePack;
    public Transform _decoAnchor;
    [SerializeField]
    private GameObject _missionAnchor;

    private bool _isHighlightMission = false;

    public bool isHighlightMission {
        get { return _isHighlightMission; }
        set {
            // Returns early on an unchanged value, so the anchor's z is written only on a real
            // change: true puts it at -300 and false puts it back at 0.
            if ( _isHighlightMission == value ) return;

            _isHighlightMission = value;

            var pos = _missionAnchor.transform.localPosition;
            pos.z = !_isHighlightMission ? 0 : -300;
            _missionAnchor.transform.localPosition = pos;
        }
    }

    /// <summary>
    /// Rest positions for the two boards: the hide methods write them back, and the show methods
    /// compare against them to tell whether a board is still unshown.
    /// </summary>
    [SerializeField]
    private Vector3 _initPosMission = new Vector3(0,0,0);
    [SerializeField]
    private Vector3 _initPosTurn = new Vector3(0,0,0);


        private void Awake()
    {
        _inGameUI = FindObjectOfType(typeof(Momo.InGameUIController)) as Momo.InGameUIController;

		if (null == _inGameUI) {
        Logger.LogError("[Background]Not found component <InGameUIController> in game scene");
        }
    }
	
	// Destroy
    void OnDestroy()
    {
        _missionBoard = null;
        _turnBoard = null;
        _scorePack = null;
        _missionAnchor = null;
    }

	

    /// <summary>
    /// The boards are reset before ScorePack.Initialize, which leaves them at their rest positions
    /// so the next ShowMissionBoard or ShowTurnBoard call plays its animation.
    /// </summary>
    public void Initialize() {
        HideMissionBoard();
        HideTurnBoard();
        HideGameDeco();
        HideSkillPack();

        _scorePack.Initialize();
	}


	public void HighlightTurn(bool highlight) {
		_inGameUI.HighlightText_Turn(highlight);
	}

	public void HighlightMissionBoard(bool highlight) {
        Vector3 pos = _missionBoard.transform.localPosition;
        // Unlike isHighlightMission, which moves the anchor between z 0 and -300, the board itself
        // rests at z -9.
        if ( highlight ) {
            pos.z = -300;
        }
        else {
            pos.z = -9;
        }
        _missionBoard.transform.localPosition = pos;
	}



	// score ----------------------------------------------------------
    public void SetScore(int score) {

        if (_scorePack == null)
        {
            Logger.LogError("ScorePack is null.");
        }
        _scorePack.SetScore(score);
	}

	public void SetGrade(int gradeA, int gradeB, int gradeC) {

        if (_scorePack == null)
        {
            Logger.LogError("ScorePack is null.");
        }
        _scorePack.SetGrade(gradeA, gradeB, gradeC);
	}




    /// <summary>
    /// Waits 0.2, 0.7 and 0.7 seconds, 1.6 seconds in all, and then the coroutine ends.
    /// </summary>
    private IEnumerator _playAlertSound()
    {
        yield return new WaitForSeconds(0.2f);

       
        yield return new WaitForSeconds(0.7f);
    

        yield return new WaitForSeconds(0.7f);
    }




    // missions -------------------------------------------------------
	public void SetMissionType(MissionType type) {
	}

	public void SetMissionBlock( MissionType type, List<Mission.Objective > list ) {
	}

	public void SetMissionChoco( int count ) {
	}

	public void SetMissionScore( int score, int destScore) {
	}

	public void SetMissionBoss( BossCategory category, int cur, int total) {
	}

	public void SetMissionThief( List<Mission.Objective > list ) {
	}

    public void ShowMissionBoard()
    {
        // Unity compares Vector3 values with a small tolerance. Once the animation has moved the
        // board off _initPosMission, further calls are ignored until HideMissionBoard puts it
        // back.
        if (_missionBoard.transform.localPosition != _initPosMission) return;

        StartCoroutine(_showMissionBoard());
        
    }

    private IEnumerator _showMissionBoard()
    {
        Animation ani = (Animation)_missionBoard.GetComponent(typeof(Animation));
        if (ani)
        {
            ani.Play("Cookie");
            // The coroutine lasts as long as the Cookie clip; without an Animation component it
            // ends at once.
            yield return new WaitForSeconds(ani["Cookie"].length);
        }
    }

    private void HideMissionBoard()
    {
        Animation ani = (Animation)_missionBoard.GetComponent(typeof(Animation));
        if (ani && ani.isPlaying)
            ani.Stop();

        // Writing the start position after the animation is stopped lets ShowMissionBoard pass its
        // guard again.
        _missionBoard.transform.localPosition = _initPosMission;
    }

    public void ShowTurnBoard()
    {
        if (_turnBoard.transform.localPosition != _initPosTurn) return;

        Animation ani = (Animation)_turnBoard.GetComponent(typeof(Animation));
        if (ani)
            ani.Play();
    }

    public void ShowScorePak()
    {
        // The active state doubles as the shown flag: the pack is switched on and animated only
        // when it was off.
        if (_scorePack.gameObject.activeSelf) return;

        _scorePack.gameObject.SetActive(true);

        Animation ani = (Animation)_scorePack.GetComponent(typeof(Animation));
        if (ani)
            ani.Play();
    }



    public void ShowSkillPack(bool useTurnCount = false) {
	}

	public void SetSkillTurn(int curTurn, int maxTurn) {
	}

	public void SetSkillCount(int skillCount) {
	}

	public void AvatarSkillFail() {
	}

	public void AvatarSKillSuccess() {
	}

    


    private void HideTurnBoard()
    {
       
        Animation ani = (Animation)_turnBoard.GetComponent(typeof(Animation));
        if (ani && ani.isPlaying)
            ani.Stop();

        // Same reset as HideMissionBoard, which re-arms the position check in ShowTurnBoard.
        _turnBoard.transform.localPosition = _initPosTurn;
    }

    private void HideScorePak()
    {
        Animation ani = (Animation)_scorePack.GetComponent(typeof(Animation));
        if (ani && ani.isPlaying)
            ani.Stop();

        _scorePack.gameObject.SetActive(false);
    }

    private void HideSkillPack()
    {
    }

    public void ShowGameDeco() {

		if ((bool)MapInfoTool.instance) {
			return;
		}
    }

	private void HideGameDeco() {
	}





    public void PlayThiefGetEffect() {
    }

}
