/*
 * Drives an in-game editor for a chapter's lobby map. Mouse and keyboard input select, create,
 * delete, drag, rotate and scale deco objects, while side panels edit the chapter's textures,
 * texts, constellation and animations. Each frame Update reads keys, then the left and right mouse
 * buttons. A press stores the object under the cursor, found by RayCast, in selectedObject; the
 * release either toggles its membership in selectedObjectList or ends a drag coroutine. Edits go
 * to selectChapter and to live objects owned by ChapterManager, and Save_Lobby writes the chapter
 * back after a confirmation popup. Initialisation leaves this object hidden, so New_Lobby or
 * OnOpen must run before editing.
 */
using static Momo.ConstantValues;
using DorroRa.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

/// <summary>
/// Deco 대상이 되는 GameObject 를 뷰어에서 추가 삭제하고 컨트롤 할 수 있는 기능 제공
///
/// :: 주요 메뉴키
/// 1. [Tab] 키 : 선택된 항목의 스케일 초기화
/// 2. [Delete] 키 : Selected 모든 항목을 제거
/// 3. [W]/[E]/[R] : 모드 변환키(Position, Rotation, Scale)
/// 4. [ESC] 키(Input.GetKeyDown) : 취소 및 리셋하기
/// 5. 조정 모드에 따라 상하좌우방향키(Arrow Key) 조정 가능
/// </summary>
public class LobbyMapController : Singleton<LobbyMapController>
{
	/// <summary>
	/// Chosen by the W/E/R keys or the mode toggles. It decides whether a drag moves, rotates or
	/// scales; arrow keys act only in ePosition.
	/// </summary>
	public enum TransformMode
	{
		ePosition = 0,
		eRotation,
		eScale
	}

	/// <summary>
	/// Values index _infoObjects_Lobby directly, so that array must hold the Info, Image, Text and
	/// Animation panel roots in this order. Max is the panel count, and Unknown is what
	/// GetActivatedInfoObjectType_Lobby returns when no panel is active.
	/// </summary>
	private enum eInfoObjectType_Lobby
	{
		Unknown = -1,
		Info = 0,
		Image,
		Text,
		Animation
		, Max
	}

	/// <summary>
	/// Group numbers of NGUI toggle groups, passed to UIToggle.GetActiveToggle to find the checked
	/// toggle in a group.
	/// </summary>
	private enum ToggleIndex_Lobby
	{
		eToolImage = 3,

		eMapTransformMode = 4,
		eMapControlMode,
		eImageType, // Deco, Background, Foreground

		eAnimPivot = 7,
		eAnimFilename,

		eButton_Image = 9
	}

	[SpaceAttribute(10f)]
	[HeaderAttribute("SHOW COMMON")]

	[SerializeField]
	private UILabel _version;

	/// <summary>
	/// The object under the cursor for the current mouse press only, cleared on release. It is
	/// separate from selectedObjectList, which holds the lasting multi-selection.
	/// </summary>
	private DecoUIObject	selectedObject;
	private bool			showValueObject;
	/// <summary>
	/// Re-entrancy guard for SelectObject and UnSelectObject: while one of them runs, further calls
	/// return at once.
	/// </summary>
	private bool			isClicked = false;

	/// <summary>
	/// Map의 Object를 조정
	/// </summary>
	TransformMode _mode =   TransformMode.ePosition;


	/// <summary>
	/// Chapter being edited, or null when none is open; with null, SetLobbyMapController does
	/// nothing.
	/// </summary>
	ChapterInfoData selectChapter;

	private UIAtlas atlas;
	/// <summary>
	/// Set through ImageName and written by UpdateChapterTexture into the slot named by _selectKey.
	/// </summary>
	private string imageName = string.Empty;
	private DecoInfoData.eDecoType imageType = DecoInfoData.eDecoType.eUnknown;
	/// <summary>
	/// Result of the latest filename search, whether image or animation; the animation list's item
	/// callback indexes into it.
	/// </summary>
	private List<string> _searchFilenameList;

	[SpaceAttribute(10f)]
	[SerializeField]
	private UnityEngine.Object		_imagePrefab;

	[SerializeField]
	private UnityEngine.Object		_btnPrefab;

	[SpaceAttribute(10f)]
	[HeaderAttribute("SHOW INFO")]

	[SerializeField]
	private UIWrapContent			_wrapContentInfo;

	/// <summary>
	/// Rows of the info wrap content, collected once the first time the Info panel is shown.
	/// </summary>
	LobbyMapInfo[]					_lobbyMapInfoObj;


	[HeaderAttribute("SHOW TEXT")]

	[SerializeField]
	private UIInput		_indexColor;

	[SerializeField]
	private UIInput		_titleLabel;

	[SerializeField]
	private UIInput		_titleColor;

	[SerializeField]
	private UIInput		_titlePositionX;

	[SerializeField]
	private UIInput		_titlePositionY;

	[SerializeField]
	private UIInput		_maxStageColor;

	[SerializeField]
	private UIInput		_constellationIndex;

	[SerializeField]
	private UILabel		_constellationName;

	[SerializeField]
	private UIInput		_transportPrefabName;


	[SpaceAttribute(10f)]
	[HeaderAttribute("SHOW IMAGE")]

	[SerializeField]
	private UIInput			_ipColorImage;

	[SerializeField]
	private UISlider 		_slAlphaImage;

	[SerializeField]
	private UIGrid 			_imageGrid;

	[SerializeField]
	private UIGrid _btnParent;

	[SerializeField]
	private UIInput			_ipImageFilename;


	[SpaceAttribute(10f)]
	[SerializeField]
	UITexture navimapPlanetTexture;

	[SerializeField]
	UITexture navimapDecoTexture;


	[SpaceAttribute(10f)]
	[HeaderAttribute("SHOW ANIMATION")]

	[SerializeField]
	private UIInput particlePrefabName;

	[SerializeField]
	private UIGrid			_gridAnimation;

	[SerializeField]
	private UIToggle        _tgAnim;

	[SerializeField]
	private UIToggle        _tgSpriteAnimation;

	[SerializeField]
	private GameObject      _animPivot;

	[SerializeField]
	private GameObject      _animFilename;

	[SerializeField]
	private UIInput			_ipAnimFilename;

	[SerializeField]
	private UIWrapContent	_wrapcontentAnimFilename;

	[SerializeField]
	private GameObject      _spriteAnimation;

	[SerializeField]
	private UIInput         _ipFrameIndex;

	[SerializeField]
	private UIInput         _ipFramerate;

	[SerializeField]
	private UIInput         _ipFNamePrefix;

	[SerializeField]
	private UIToggle        _tgLoop;

	/// <summary>
	/// Cached parts of one row in the animation filename list.
	/// </summary>
	struct AnimFilenameObj
	{
		public UIToggle		_toggle;
		public UILabel		_filename;
		public UISprite		_checkmark;
	}

	/// <summary>
	/// Row cache for the animation filename list, filled on the first search.
	/// </summary>
	AnimFilenameObj[]		_arrAnimFileObj;
	/// <summary>
	/// Y of the sprite-animation toggle taken at initialisation, restored whenever the animation
	/// toggle is turned on.
	/// </summary>
	float                   _oldSpriteAnimationPos;

	[SerializeField]
	private UIToggle _tgPosition;

	[SerializeField]
	private UIToggle _tgRotation;

	[SerializeField]
	private UIToggle _tgScale;

	[SerializeField]
	private UISlider _stageNoSlider;

	[SerializeField]
	private UILabel _stageNoSliderLabel;

	[SerializeField]
	private UIInput	_stageCount;

	private List<DecoUIObject>	selectedObjectList = new List<DecoUIObject>();

	/// <summary>
	/// Screen position of the last mouse press. Drags measure from it, and a release at exactly
	/// this position counts as a click.
	/// </summary>
	private Vector3				oldPosition = Vector3.zero;
	private Vector3				currentPosition = Vector3.zero;

	//////////////////////////////////////////////////////////
	/// 마우스 드래그 관련된 항목
	struct Hits
	{
		public GameObject	_go;
		public float		_depth;
		public Vector3		_localHit;
	}
	/// <summary>
	/// Scratch value filled for each raycast hit. Hits is a struct, so each Add stores a copy and
	/// later writes do not change entries already in hitList.
	/// </summary>
	private Hits			hits = new Hits();
	private List<Hits>		hitList = new List<Hits>();
	

	/// <summary>
	/// World units per second for arrow-key movement, scaled by Time.deltaTime. At 60 fps one frame
	/// moves about 0.1 × 0.0167 ≈ 0.0017 units.
	/// </summary>
	float fMovementSpeed = 0.1f;


	/// <summary>
	/// Panel roots indexed by eInfoObjectType_Lobby; the first active one decides what Set_Lobby
	/// and Update_Lobby act on.
	/// </summary>
	[SerializeField]
	private GameObject[] _infoObjects_Lobby = new GameObject[ 0 ];

	/// <summary>
	/// Cleared by OnInitializeLobbyMapController right after it hides the controller.
	/// </summary>
	public static bool IsTouchableState { get; set; } = true;


	/// <summary>
	/// Refreshes the version label, both navimap textures and the active side panel from
	/// selectChapter. Create and delete call it so the panels reflect the new object set.
	/// </summary>
	public void SetLobbyMapController()
	{
		if (null != selectChapter)
		{
			_version.text = "Version: " + selectChapter.Version;

			SetNavimapDeco( selectChapter.NavimapDecoTexture );
			SetNavimapPlanet(selectChapter.NavimapPlanetTexture);

			Update_Lobby();
		}
	}

	/// <summary>
	/// Button handler that applies the active panel's inputs.
	/// </summary>
	public void OnSetBtn()
	{
		Set_Lobby();
	}

	/// <summary>
	/// Button handler that opens the save confirmation.
	/// </summary>
	public void OnSaveBtn()
	{
		Save_Lobby();
	}

	


	public bool ShowValueObject { get { return showValueObject; } }

	/// <summary>
	/// Update
	/// </summary>
	private void Update()
	{
		// Keys are handled before mouse buttons, so a Delete or Escape acts on the selection
		// before a click in the same frame changes it.
		UpdateKeyEvent();

		UpdateMouseLeftButtonEvent();
		UpdateMouseRightButtonEvent();
	}

	/// <summary>
	/// Updates the key event.
	/// </summary>
	private void UpdateKeyEvent()
	{
		if (Input.GetKeyDown(KeyCode.Tab))
		{
			InitializeScaleOfSelectObjects();
		}

		// Q flips the flag and then shows or indicates the value object on every selected item.
		if (Input.GetKeyDown(KeyCode.Q))
		{
			showValueObject = !showValueObject;
			if (true == showValueObject)
			{
				ShowChapterObjectInfo();
			}
			else
			{
				IndicateChapterObjectInfo();
			}
		}

		if (Input.GetKeyDown(KeyCode.W))
		{
			OnPositionModeToggle();
		}
		if (Input.GetKeyDown(KeyCode.E))
		{
			OnRotationModeToggle();
		}
		if (Input.GetKeyDown(KeyCode.R))
		{
			OnScaleModeToggle();
		}
		
		// Only position mode reacts to arrow keys. Each held key applies every frame, so two keys
		// together move diagonally, and SaveTransform runs before each step.
		if (TransformMode.ePosition == _mode)
		{
			if (Input.GetKey(KeyCode.RightArrow))
			{
				for (int i = 0; i < selectedObjectList.Count; i++)
				{
					selectedObjectList[i].SaveTransform();
					selectedObjectList[i].MoveObject(Vector3.right * fMovementSpeed * Time.deltaTime);
				}
			}

			if (Input.GetKey(KeyCode.LeftArrow))
			{
				for (int i = 0; i < selectedObjectList.Count; i++)
				{
					selectedObjectList[i].SaveTransform();
					selectedObjectList[i].MoveObject(Vector3.left * fMovementSpeed * Time.deltaTime);
				}
			}

			if (Input.GetKey(KeyCode.UpArrow))
			{
				for (int i = 0; i < selectedObjectList.Count; i++)
				{
					selectedObjectList[i].SaveTransform();
					selectedObjectList[i].MoveObject(Vector3.up * fMovementSpeed * Time.deltaTime);
				}
			}

			if (Input.GetKey(KeyCode.DownArrow))
			{
				for (int i = 0; i < selectedObjectList.Count; i++)
				{
					selectedObjectList[i].SaveTransform();
					selectedObjectList[i].MoveObject(Vector3.down * fMovementSpeed * Time.deltaTime);
				}
			}
		}

		if (Input.GetKeyDown(KeyCode.Delete))
		{
			DeleteAllObject();
		}

		// Walks backwards because UnSelectObject removes the item from selectedObjectList; a
		// forward loop would skip entries. The panels are then refreshed.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			for (int i = (selectedObjectList.Count - 1); i >= 0; i--)
			{
				UnSelectObject(selectedObjectList[i]);
			}

			SetLobbyMapController();
		}
	}

	/// <summary>
	/// Calls ResetScale on each selected object; an empty selection does nothing.
	/// </summary>
	private void InitializeScaleOfSelectObjects()
	{
		for (int i = 0; i < selectedObjectList.Count; i++)
		{
			selectedObjectList[i].ResetScale();
		}
	}

	/// <summary>
	/// 왼쪽 마우스 클릭
	/// </summary>
	private void UpdateMouseLeftButtonEvent()
	{
		// A press is ignored while another press is still tracked. Only an object that is already
		// selected starts a drag; pressing an unselected one just records it so that the release
		// can select it.
		if (Input.GetMouseButtonDown(0))
		{
			if (null != selectedObject)
			{
				return;
			}

			oldPosition = Input.mousePosition;

			selectedObject = RayCast<DecoUIObject>(Input.mousePosition);
			if (null != selectedObject && true == selectedObjectList.Contains(selectedObject))
			{
				DragObject();
			}
		}

		// StopCoroutine with a string stops coroutines started with that same string, which is how
		// DragObject starts the loop. The selection toggles only if the mouse ends at exactly the
		// press position, so a move of even one pixel leaves the selection unchanged.
		if (Input.GetMouseButtonUp(0))
		{
			if (null != selectedObject)
			{
				StopCoroutine("OnDragObject");

				if (true == oldPosition.Equals(Input.mousePosition))
				{
					if (true == selectedObjectList.Contains(selectedObject))
					{
						if (Input.GetMouseButtonUp(0))
						{
							UnSelectObject();
						}
					}
					else
					{
						SelectObject();
					}
				}
			}

			// Cleared on every release, which also ends the OnDragObject loop that watches this
			// field.
			selectedObject = null;
		}
	}

	/// <summary>
	/// 오른쪽 마우스 클릭
	/// </summary>
	private void UpdateMouseRightButtonEvent()
	{
		// The right button never drags; the press only records the object under the cursor.
		if (Input.GetMouseButtonDown(1))
		{
			if (null != selectedObject)
			{
				return;
			}

			oldPosition = Input.mousePosition;

			selectedObject = RayCast<DecoUIObject>(Input.mousePosition);
		}

		// Release over an object without movement unselects and deletes a selected object, though
		// DeleteObject skips fixed ones so those are only unselected. An unselected object is
		// selected instead. Release over empty space creates a new object at the cursor, whether
		// or not the mouse moved.
		if (Input.GetMouseButtonUp(1))
		{
			if (null != selectedObject)
			{
				StopCoroutine("OnDragObject");

				if (true == oldPosition.Equals(Input.mousePosition))
				{
					if (true == selectedObjectList.Contains(selectedObject))
					{
						UnSelectObject();
						DeleteObject();
					}
					else
					{
						SelectObject();
					}
				}
			}
			else
			{
				CreateObject();
			}

			selectedObject = null;
		}
	}

	/// <summary>
	/// 배열안에 값이 존재하는지 여부
	/// </summary>
	public bool IsSelectObject(DecoUIObject uiObject)
	{
		// Membership test on the lasting multi-selection.
		if (true == selectedObjectList.Contains(uiObject))
			return true;

		return false;
	}

	/// <summary>
	/// 선택하기
	/// </summary>
	public void SelectObject(DecoUIObject uiObject = null)
	{
		// With no argument it adds the object of the current press. Duplicates are not checked
		// here; the callers in this class select only objects that are not yet in the list.
		if (isClicked)
			return;

		isClicked = true;

		if (null != uiObject)
		{
			selectedObjectList.Add(uiObject);
			uiObject.SelectObj();
		}
		else//	null == uiObject
		{
			selectedObjectList.Add(selectedObject);
			selectedObject.SelectObj();
		}

		isClicked = false;
	}

	/// <summary>
	/// 선택 해제하기
	/// </summary>
	public void UnSelectObject(DecoUIObject uiObject = null)
	{
		// List.Remove drops the first match and does nothing if the object is absent, but
		// UnSelectObj is still called on the object.
		if (isClicked)
			return;

		isClicked = true;

		if (null != uiObject)
		{
			selectedObjectList.Remove(uiObject);
			uiObject.UnSelectObj();
		}
		else//	null == uiObject
		{
			selectedObjectList.Remove(selectedObject);
			selectedObject.UnSelectObj();
		}

		isClicked = false;
	}

	/// <summary>
	/// Shows the chapter object information.
	/// </summary>
	private void ShowChapterObjectInfo()
	{
		for (int i = 0; i < selectedObjectList.Count; i++)
		{
			selectedObjectList[i].ShowValueObject();
		}
	}

	/// <summary>
	/// Indicates the chapter object information.
	/// </summary>
	private void IndicateChapterObjectInfo()
	{
		for (int i = 0; i < selectedObjectList.Count; i++)
		{
			selectedObjectList[i].IndicateValueObject();
		}
	}

	private void CreateObject()
	{
		// Converts the cursor's screen position to world space with the NGUI camera and has
		// ChapterManager create an object there.
		Singleton<ChapterManager>.Instance.CreateObject(UICamera.mainCamera.ScreenToWorldPoint(Input.mousePosition));
		
		SetLobbyMapController();
	}

	

	private void DeleteAllObject()
	{
		// Iterates backwards because entries are removed during the loop. Fixed objects are
		// skipped and stay selected; each other selected object is deleted and dropped. Example:
		// selection [A, B(fixed), C] leaves [B].
		for (int i = (selectedObjectList.Count - 1); i >= 0; i--)
		{
			if (true == selectedObjectList[i].FixedObject)
				continue;

			Singleton<ChapterManager>.Instance.DeleteObject(selectedObjectList[i]);
			selectedObjectList.Remove(selectedObjectList[i]);
		}

		SetLobbyMapController();
	}

	private void DeleteObject()
	{
		// Acts on the object of the current press, and does nothing when there is none or when it
		// is fixed.
		if (null == selectedObject)
			return;

		if (true == selectedObject.FixedObject)
			return;

		Singleton<ChapterManager>.Instance.DeleteObject(selectedObject);
		selectedObjectList.Remove(selectedObject);

		SetLobbyMapController();
	}

	private void DragObject()
	{
		if (null != selectedObject)
		{
			if (true == selectedObjectList.Contains(selectedObject))
			{
				// Saves the transform, then starts the loop by string name so that the release
				// handlers can stop it by that same name.
				selectedObject.SaveTransform();
				StartCoroutine("OnDragObject");
			}
		}
	}

	/// <summary>
	/// On drag object.
	/// </summary>
	/// <returns>The drag object.</returns>
	private IEnumerator OnDragObject()
	{
		// oldPosition is not updated inside the loop, so dif is the total offset from the press
		// point rather than the change since the last frame. Example: a press at x 100 with the
		// cursor now at x 130 yields, on every frame, the world distance of those 30 pixels.
		while (null != selectedObject)
		{
			currentPosition = Input.mousePosition;

			switch (_mode)
			{
				case TransformMode.ePosition:
					{
						Vector3 dif = UICamera.mainCamera.ScreenToWorldPoint(currentPosition) - UICamera.mainCamera.ScreenToWorldPoint(oldPosition);
						selectedObject.MoveObject(dif);
					}
					break;

				case TransformMode.eRotation:
					{
						// Rotation takes no cursor data from this loop.
						selectedObject.RotateObject();
					}
					break;

				case TransformMode.eScale:
					{
						Vector3 dif = UICamera.mainCamera.ScreenToWorldPoint(currentPosition) - UICamera.mainCamera.ScreenToWorldPoint(oldPosition);
						// Scaling uses only the horizontal part of the drag.
						selectedObject.ScaleObject(dif.x);
					}
					break;
			}

			// Yielding a value that is not a yield instruction resumes the loop on the next frame.
			yield return true;
		}
	}

	/// <summary>
	/// Compares two hits by depth, deepest first.
	/// </summary>
	/// <param name="c1">C1.</param>
	/// <param name="c2">C2.</param>
	private static int CompareByDepthDescending<T>(Hits c1, Hits c2) where T : Component
	{
		// Swapping the operands makes List.Sort put the highest depth first.
		return c2._depth.CompareTo(c1._depth);
	}

	/// <summary>
	/// RayCast
	/// </summary>
	/// <returns>The cast.</returns>
	/// <param name="inPos">In position.</param>
	private T RayCast<T>(Vector3 inPos) where T : Component
	{
		// Casts through the NGUI current camera across its clip range, records each collider's
		// NGUI raycast depth, and returns component T from the hit with the highest depth. Only
		// that top hit is checked, so if it lacks T the result is null even when a lower hit has
		// T. No hits also gives null.
		hitList.Clear();

		// The ray length equals the span between the near and far clip planes.
		var distance = UICamera.currentCamera.farClipPlane - UICamera.currentCamera.nearClipPlane;
		var ray = UICamera.currentCamera.ScreenPointToRay(inPos);

		RaycastHit[] hit = Physics.RaycastAll(ray, distance);
		for (int i = 0; i < hit.Length; i++)
		{
			hits._go = hit[i].collider.gameObject;
			hits._depth = NGUITools.CalculateRaycastDepth(hits._go);
			hits._localHit = hits._go.transform.InverseTransformPoint(hit[i].point);
			hitList.Add(hits);
		}
		int cnt = hitList.Count;
		if (0 == cnt)
		{
			return null;
		}

		// Sort by depth so that we always prefer to select the nearest object
		hitList.Sort(CompareByDepthDescending<T>);
		var t = hitList[0]._go.GetComponent<T>();
		if (null != t)
		{
			return t;
		}

		return null;
	}


	

	


	/// <summary>
	/// Start
	/// </summary>
	void Start()
	{
		InitializeLobbyMapController();

		// Each time StageCountRx emits, the slider gets count + 1 steps so each stage from 0 to
		// count has a notch; count 10 gives 11 steps of 0.1. Setting 0 silently and then 1 with
		// notification moves the slider to the last stage and fires its change handler.
		LobbyMapInfoTool.Instance.StageCountRx.Subscribe(count => 
		{
			_stageNoSlider.numberOfSteps = count + 1;
			_stageNoSlider.Set(0f, false);
			_stageNoSlider.Set(1f, true);
		});
	}


	private void InitializeLobbyMapController()
	{
		// Read before anything moves the sprite-animation toggle, so it keeps the layout's
		// original Y.
		_oldSpriteAnimationPos = _tgSpriteAnimation.transform.localPosition.y;

		RefreshInfoRootObjects_Lobby(eInfoObjectType_Lobby.Info);

		// Unchecks the active mode toggle with notification and then checks the position toggle;
		// _mode itself is left as it is here.
		UIToggle toggle = UIToggle.GetActiveToggle(Convert.ToInt32(ToggleIndex_Lobby.eMapTransformMode));
		if (toggle != null)
		{
			toggle.Set(false, true);
		}
		_tgPosition.value = true;


		// Clears the list view and the chapter controller's objects, then hides the controller, so
		// no stale chapter stays visible.
		Singleton<ChapterManager>.Instance.GetChapterListView.Reset();
		if (null != Singleton<ChapterManager>.Instance.GetChapterController)
		{
			Singleton<ChapterManager>.Instance.GetChapterController.DeleteAllObject();
			Singleton<ChapterManager>.Instance.GetChapterController.gameObject.SetActive(false);
		}

		selectChapter = null;
		selectedObjectList.Clear();
		selectedObject = null;

		// The coroutine hides this object after one fixed update. That deactivation stops its
		// running coroutines, including a drag loop, and halts Update until New_Lobby or OnOpen
		// activates it again.
		StartCoroutine(OnInitializeLobbyMapController());
	}

	private IEnumerator OnInitializeLobbyMapController()
	{
		// 초기화시 모든 위젯을 차례대로 순서를 조절한다.
		yield return new WaitForFixedUpdate();

		IsTouchableState = false;
		gameObject.SetActive(false);

		if (null != Singleton<ChapterManager>.Instance.GetChapterController)
		{
			Singleton<ChapterManager>.Instance.GetChapterController.gameObject.SetActive(false);
		}
	}

	public void OnCloseClick()
	{
		InitializeLobbyMapController();
	}

	/// <summary>
	/// Update_Lobby
	/// </summary>
	private void Update_Lobby()
	{
		// Redraws the active panel; with no active panel the type is Unknown and the switch does
		// nothing.
		eInfoObjectType_Lobby type = GetActivatedInfoObjectType_Lobby();
		switch (type)
		{
			case eInfoObjectType_Lobby.Info:
				OnInfoBtn_Lobby();
				break;

			case eInfoObjectType_Lobby.Image:
				OnImageBtn_Lobby();
				break;

			case eInfoObjectType_Lobby.Text:
				OnTextBtn_Lobby();
				break;

			case eInfoObjectType_Lobby.Animation:
				OnAnimationBtn_Lobby();
				break;
		}
	}

	/// <summary>
	/// New_Lobby
	/// * 새로만들기
	/// </summary>
	public void New_Lobby()
	{
		// Wraps a new chapter entry from ChapterDataManager, then shows the editor and the chapter
		// controller and refreshes the panels.
		selectChapter = new ChapterInfoData(DorroRa.Data.ChapterDataManager.Instance.NewChapterInfo());
		Logger.Log("[LobbyMapController/New_Lobby]chapter Lv." + selectChapter.ChapterId + " create.");

		if (null != selectChapter)
		{
			gameObject.SetActive(true);
			Singleton<ChapterManager>.Instance.GetChapterController.gameObject.SetActive(true);

			SetLobbyMapController();
		}
	}

	/// <summary>
	/// OnOpen
	/// * 파일을 읽어온다.
	/// </summary>
	public void OnOpen(int chapterLevel, Action onPreOpening = null, Action onOpened = null)
	{
		// onPreOpening runs before loading, even when the load fails and the method returns early
		// with the editor unchanged.
		if (onPreOpening != null) onPreOpening();

		ChapterInfoData chapterData = Singleton<ChapterManager>.Instance.LoadChapter(chapterLevel);
		if (chapterData == null)
		{
			return;
		}
		// Editing works on a new ChapterInfoData built from the loaded data.
		selectChapter = new ChapterInfoData(chapterData);

		if (null != selectChapter)
		{
			gameObject.SetActive(true);

			// onOpened runs after this object is activated but before the chapter controller is
			// shown and the panels are refreshed.
			if (onOpened != null) onOpened();

			Singleton<ChapterManager>.Instance.GetChapterController.gameObject.SetActive(true);


			SetLobbyMapController();

			_stageCount.value = LobbyMapInfoTool.Instance.StageCount.ToString();
		}
	}

	/// <summary>
	/// Set_Lobby
	/// </summary>
	private void Set_Lobby()
	{
		// Info applies nothing. Image recolours the selected objects, Text writes the title
		// position and texts into the chapter, and Animation sets the particle prefab and the
		// per-object animations.
		eInfoObjectType_Lobby type = GetActivatedInfoObjectType_Lobby();
		switch (type)
		{
			case eInfoObjectType_Lobby.Info:
				break;

			case eInfoObjectType_Lobby.Image:
				UpdateChapterImage();
				break;

			case eInfoObjectType_Lobby.Text:
				UpdateChapterTitlePos();
				UpdateChapterText(_indexColor.value, _titleLabel.value, _titleColor.value, _maxStageColor.value, _constellationIndex.value, _transportPrefabName.value);
				break;

			case eInfoObjectType_Lobby.Animation:
				UpdateChapterAnimation(particlePrefabName.value);

				bool bPivotToggleValue = _tgAnim.value;
				if (true == bPivotToggleValue)
				{
					// The pivot falls back to Center when no pivot toggle is active or its
					// GameObject name matches none of the cases.
					UIWidget.Pivot pivot = UIWidget.Pivot.Center;
					UIToggle toggle = UIToggle.GetActiveToggle(Convert.ToInt32(ToggleIndex_Lobby.eAnimPivot));
					if (null != toggle)
					{
						switch (toggle.name)
						{
							case "Top": pivot = UIWidget.Pivot.Top; break;
							case "Bottom": pivot = UIWidget.Pivot.Bottom; break;
							case "Center": pivot = UIWidget.Pivot.Center; break;
							case "Left": pivot = UIWidget.Pivot.Left; break;
							case "Right": pivot = UIWidget.Pivot.Right; break;
						}
					}

					// The chosen file is applied only while a filename toggle is checked;
					// otherwise the selected objects get Center and an empty name.
					toggle = UIToggle.GetActiveToggle(Convert.ToInt32(ToggleIndex_Lobby.eAnimFilename));
					if (toggle != null)
					{
						SetChapterObjectAnimation(pivot, _strAnimFilename);
					}
					else
					{
						SetChapterObjectAnimation(UIWidget.Pivot.Center, string.Empty);
					}
				}
				else
				{
					SetChapterObjectAnimation(UIWidget.Pivot.Center, string.Empty);
				}

				// Frame index and framerate are converted from the text fields. With sprite
				// animation off, the objects get 0, 0, an empty prefix and loop on.
				bool bSpriteAniToggleValue = _tgSpriteAnimation.value;
				if (true == bSpriteAniToggleValue)
				{
					SetChapterObjectSpriteAnimation(Convert.ToInt32(_ipFrameIndex.value),
													Convert.ToInt32(_ipFramerate.value),
													_ipFNamePrefix.value,
													_tgLoop.value);
				}
				else
				{
					SetChapterObjectSpriteAnimation(0, 0, string.Empty, true);
				}

				break;
		}
	}

	/// <summary>
	/// Save_Lobby
	/// </summary>
	private void Save_Lobby()
	{
		string systemText = string.Empty;
		if (selectChapter != null)
		{
			// Pulls the current deco list into the chapter before asking, so the popup count
			// matches what will be saved. With no chapter open the prompt shows the total chapter
			// count instead.
			selectChapter.DecoDataList = Singleton<ChapterManager>.Instance.GetChapterController.GetDecoInfoDataList();
			systemText = "The deco objects have " + selectChapter.DecoDataList.Count + " count. save?";
		}
		else
		{
			systemText = "The chapters have " + DorroRa.Data.ChapterDataManager.Instance.ChapterInfoCount + " count. save?";
		}
		

		PopupManager.Instance.OpenPopup<SystemPopupController>("SystemPopupController",
			commonPopup =>
			{
				commonPopup.SetSystemPopupController(systemText,
				()=>
				{
					// On confirm, selectChapter goes to ChapterDataManager; if the editor is
					// visible it is then reset through OnCloseClick.
					DorroRa.Data.ChapterDataManager.Instance.SetChapterInfo(selectChapter);
					if (gameObject.activeSelf)
						OnCloseClick();

				}, true);
			}, null, null, "Prefabs/UI/Popup/");
	}

	public ChapterInfoData SelectChapter { get { return selectChapter; } }

	public UIAtlas Atlas { get { return atlas; } set { atlas = value; } }

	public string ImageName { get { return imageName; } set { imageName = value; } }

	public string ImageColor { get { return _ipColorImage.value; } }

	public float ImageAlpha { get { return _slAlphaImage.value; } }


	public DecoInfoData.eDecoType ImageType
	{
		get
		{
			// Maps the active image-type toggle's name to a deco type and caches it in imageType.
			// With no active toggle or an unknown name, the last cached value is returned, which
			// starts as eUnknown.
			UIToggle toggle = UIToggle.GetActiveToggle(Convert.ToInt32(ToggleIndex_Lobby.eImageType));
			if (null != toggle)
			{
				switch (toggle.name)
				{
					case "Deco": imageType = DecoInfoData.eDecoType.eNormal; break;
					case "Background": imageType = DecoInfoData.eDecoType.eBackground; break;
					case "Centerground": imageType = DecoInfoData.eDecoType.eCenterground; break;
					case "Foreground": imageType = DecoInfoData.eDecoType.eForeground; break;
				}
			}

			return imageType;
		}
	}



	/// <summary>
	/// Texture slot that the image panel edits and searches. These string keys are matched in
	/// IsSelectTexture and UpdateChapterTexture.
	/// </summary>
	private string _selectKey = "Background";

	public string selectKey { get { return _selectKey; } set { _selectKey = value; } }
	/// <summary>
	/// Reused pools. The buttons serve both the texture-folder list and the deco-atlas list, and
	/// the images serve the filename search.
	/// </summary>
	private List<LobbyMapBtn> _btnList = new List<LobbyMapBtn>();
	private List<LobbyMapImage> _objectList = new List<LobbyMapImage>();

	/// <summary>
	/// Filename chosen in the animation list, read from the clicked toggle's name; empty means no
	/// file is chosen.
	/// </summary>
	private string _strAnimFilename = string.Empty;


	public void OnStageNoSliderChanged()
	{
		if (selectChapter != null)
		{
			// The slider value from 0 to 1 is scaled by the chapter's stage count and truncated.
			// Example: 0.5 with 7 stages gives 3.5, which becomes 3. The list view is then
			// refreshed for that stage.
			LobbyMapInfoTool.Instance.CurrStageNo = (int)(_stageNoSlider.value * Singleton<UserManager>.Instance.GetStageCount(selectChapter.ChapterId));
			_stageNoSliderLabel.text = LobbyMapInfoTool.Instance.CurrStageNo.ToString();

			// 하단 스테이지 슬라이더를 돌리면 무조건 갱신되도록...
			Singleton<ChapterManager>.Instance.GetChapterListView.UpdateChapterData(Singleton<ChapterManager>.Instance.GetChapterListView.CurrentChapter, selectChapter);
		}
	}

	public void OnStageCountChanged()
	{
		// int.Parse needs a whole number in the field and throws otherwise.
		LobbyMapInfoTool.Instance.StageCount = int.Parse(_stageCount.value);
	}


	private bool IsSelectTexture(string fileName)
	{
		// Compares a filename with the chapter field for the current key, which marks the matching
		// thumbnail as selected. Unknown keys give false, and an open chapter is required.
		if (_selectKey.Equals("Background"))
		{
			if (fileName.Equals(selectChapter.BackgroundTexture))
			{
				return true;
			}
		}
		else if (_selectKey.Equals("Planet"))
		{
			if (fileName.Equals(selectChapter.PlanetTexture))
			{
				return true;
			}
		}
		else if (_selectKey.Equals("Crater"))
		{
			if (fileName.Equals(selectChapter.CraterTexture))
			{
				return true;
			}
		}
		else if (_selectKey.Equals("MinimapDeco"))
		{
			if (fileName.Equals(selectChapter.NavimapDecoTexture))
			{
				return true;
			}
		}
		else if (_selectKey.Equals("MinimapPlanet"))
		{
			if (fileName.Equals(selectChapter.NavimapPlanetTexture))
			{
				return true;
			}
		}

		return false;
	}

	public void UpdateChapterTexture()
	{
		// Writes imageName into the chapter field named by the key and updates the live view; the
		// background goes to the list view with a fixed colour string. Keys other than these four
		// change nothing.
		if (_selectKey.Equals("Background"))
		{
			selectChapter.BackgroundTexture = imageName;

			Singleton<ChapterManager>.Instance.GetChapterListView.SetBackgroundData(imageName, "FFFFFFFF");
		}
		else if (_selectKey.Equals("Planet"))
		{
			selectChapter.PlanetTexture = imageName;
			Singleton<ChapterManager>.Instance.GetChapterController.SetPlanetData(imageName);
		}
		else if (_selectKey.Equals("MinimapDeco"))
		{
			selectChapter.NavimapDecoTexture = imageName;
			SetNavimapDeco(imageName);
		}
		else if (_selectKey.Equals("MinimapPlanet"))
		{
			selectChapter.NavimapPlanetTexture = imageName;
			SetNavimapPlanet(imageName);
		}
	}

	void SetNavimapDeco(string textureName)
	{
		// Loads from Resources by folder path plus name; if nothing loads, the current texture
		// stays.
		Texture2D texture = Resources.Load<Texture2D>(Path.TexturenavimapDecoFolderPath + textureName);
		if (texture != null)
		{
			navimapDecoTexture.mainTexture = texture;
		}
	}

	void SetNavimapPlanet(string textureName)
	{
		Texture2D texture = Resources.Load<Texture2D>(Path.TexturenavimapPlanetFolderPath + textureName);
		if (texture != null)
		{
			navimapPlanetTexture.mainTexture = texture;
		}
	}

	public void UpdateChapterTitlePos()
	{
		int x = 0;
		int y = 0;
		// TryParse leaves 0 on bad input, so X "abc" with Y "40" places the title at (0, 40).
		Int32.TryParse(_titlePositionX.value, out x);
		Int32.TryParse(_titlePositionY.value, out y);

		UpdateChapterTitlePos(new Vector3(x, y, 0));
	}

	/// <summary>
	/// UpdateChapterTitlePosition
	/// </summary>
	/// <param name="pos"></param>
	private void UpdateChapterTitlePos(Vector3 pos)
	{
		// Keeps the chapter data and the live controller in step.
		selectChapter.ChapterTitlePosition = pos;
		Singleton<ChapterManager>.Instance.GetChapterController.ChapterTitlePos = pos;
	}

	/// <summary>
	/// UpdateChapterText
	/// </summary>
	private void UpdateChapterText(string indexColor, string title, string titleColor, string maxStageColor, string constellationIndex, string transportPrefabName)
	{
		selectChapter.ChapterIdColor = indexColor;
		selectChapter.ChapterTitle = title;

		selectChapter.ChapterTitleColor = titleColor;
		selectChapter.MaxStageColor = maxStageColor;
		Singleton<ChapterManager>.Instance.GetChapterController.SetChapterText(indexColor, title, titleColor, maxStageColor);

		// An empty field leaves ConstellationId as it is. An id without constellation data resets
		// it to 0 and clears the field, and a valid id rebuilds the star display.
		if (constellationIndex != string.Empty)
		{
			int index = Convert.ToInt32(constellationIndex);
			var data = ChapterDataManager.Instance.GetConstellationInfo(index);
			if (data != null)
			{
				selectChapter.ConstellationId = index;
				StarController starController = Singleton<ChapterManager>.Instance.GetChapterController.GetStarController;
				if (null != starController)
				{
					starController.SetStarController(data, selectChapter.ChapterId, false);
				}
			}
			else
			{
				selectChapter.ConstellationId = 0;
				_constellationIndex.value = string.Empty;
			}
		}


		// The transport name is stored in every case.
		selectChapter.TranportTexture = transportPrefabName;
	}

	/// <summary>
	/// 챕터 라벨의 별자리 번호 변경시 별자리 프리펩을 새로 갱신한다
	/// </summary>
	public void OnChangedConstellationIndex()
	{
		// Unlike UpdateChapterText, this also shows the constellation's texture name and leaves
		// the input untouched when the id is unknown.
		if (false == _constellationIndex.value.IsNullOrEmpty())
		{
			int index = Convert.ToInt32(_constellationIndex.value);
			var data = ChapterDataManager.Instance.GetConstellationInfo(index);
			if (data != null)
			{
				selectChapter.ConstellationId = index;
				StarController starController = Singleton<ChapterManager>.Instance.GetChapterController.GetStarController;
				if (null != starController)
				{
					starController.SetStarController(data, selectChapter.ChapterId, false);
				}
				_constellationName.text = data._constellationTexture;
			}
			else
			{
				selectChapter.ConstellationId = 0;
				_constellationName.text = string.Empty;
			}
		}
	}

	private void UpdateChapterAnimation(string particlePrefabName)
	{
		// Stores the particle prefab in both the chapter and the list view.
		selectChapter.ParticlePrefabName = particlePrefabName;
		Singleton<ChapterManager>.Instance.GetChapterListView.SetParticleData(particlePrefabName);
	}

	private void UpdateAnimationList()
	{
		// Re-sorting repositions the wrap children, which refills them through onInitializeItem.
		_wrapcontentAnimFilename.SortAlphabetically(true);
	}

	private void SetChapterObjectAnimation(UIWidget.Pivot pivot, string animFilename)
	{
		// Applies to every selected object; an empty selection does nothing.
		for (int i = 0; i < selectedObjectList.Count; i++)
		{
			selectedObjectList[i].SetAnimation(pivot, animFilename);
		}
	}

	private void SetChapterObjectSpriteAnimation(int frameIndex, int framerate, string namePrefix, bool loop)
	{
		for (int i = 0; i < selectedObjectList.Count; i++)
		{
			selectedObjectList[i].SetSpriteAnimation(frameIndex, framerate, namePrefix, loop);
		}
	}

	/// <summary>
	/// OnInfoBtn_Lobby
	/// </summary>
	public void OnInfoBtn_Lobby()
	{
		RefreshInfoRootObjects_Lobby(eInfoObjectType_Lobby.Info);

		// Wrap indexes run from minIndex to maxIndex. With minIndex −(count−1) and maxIndex 0,
		// realIndex goes 0, −1, …, and Mathf.Abs in UpdateInfoItem maps it to objects 0 … count−1.
		// Example: 5 objects give minIndex −4.
		_wrapContentInfo.minIndex = (Singleton<ChapterManager>.Instance.GetChapterController.GetDecoController.objects.Count - 1) * -1;
		_wrapContentInfo.maxIndex = 0;

		if (_lobbyMapInfoObj == null)
		{
			_lobbyMapInfoObj = new LobbyMapInfo[_wrapContentInfo.transform.childCount];
			for (int i = 0; i < _wrapContentInfo.transform.childCount; ++i)
			{
				var t = _wrapContentInfo.transform.GetChild(i);
				var obj = t.GetComponent<LobbyMapInfo>();
				if (obj != null)
				{
					_lobbyMapInfoObj[i] = obj;
				}
			}

			_wrapContentInfo.onInitializeItem = UpdateInfoItem;
		}

		// Rows beyond the object count are hidden so that empty rows do not show.
		for (int i = 0; i < _lobbyMapInfoObj.Length; i++)
		{
			if (i < Singleton<ChapterManager>.Instance.GetChapterController.GetDecoController.objects.Count)
			{
				_lobbyMapInfoObj[i].gameObject.SetActive(true);
			}
			else
			{
				_lobbyMapInfoObj[i].gameObject.SetActive(false);
			}
		}

		_wrapContentInfo.SortAlphabetically(true);
	}

	void UpdateInfoItem(GameObject go, int wrapIndex, int realIndex)
	{
		// wrapIndex picks the pooled row, and the absolute realIndex picks the deco object.
		_lobbyMapInfoObj[wrapIndex].UpdateLobbyMapInfo(Singleton<ChapterManager>.Instance.GetChapterController.GetDecoController.objects[Mathf.Abs(realIndex)]);
	}

	
	//* OnImageBtn_Lobby
	//* -----------------------------------------
	/// <summary>
	/// 백그라운드/데코 이미지 등록시 필요한 정보
	/// * 기본으로 보여주는 액션 정보
	/// 
	///</summary>
	private bool _bBackgroundBtn_Image = true;

	public void OnImageBtn_Lobby()
	{
		// Reopens whichever image list was shown last, starting with the texture folders.
		if (_bBackgroundBtn_Image == true)
		{
		OnBackgroundBtn_Lobby_Image();
		}
		else
		{
			OnDecoBtn_Lobby_Image();
		}
	}

	public void OnBackgroundBtn_Lobby_Image()
	{
		_bBackgroundBtn_Image = true;
		CreateTextureBtn();
		SetViewToShowImage(_selectKey);
	}

	public void OnDecoBtn_Lobby_Image()
	{
		_bBackgroundBtn_Image = false;
		CreateDecoBtn();
		SetViewToShowImage(_selectKey);
	}

	/// <summary>
	/// CreateTextureBtn
	/// * 등록할 이미지의 종류 리스트 구성하기
	/// </summary>
	private void CreateTextureBtn()
	{
		// Gives each image folder one button from the shared pool. It instantiates only when the
		// pool is short and hides any leftovers; folder buttons carry no atlas. Example: 3 folders
		// with 5 pooled buttons reuse 3 and hide 2.
		int i = 0;
		for (; i < LobbyMapInfoTool.Instance.ImageFolderNames.Count; i++)
		{
			if (i >= _btnList.Count)
			{
				var obj = UnityEngine.Object.Instantiate(_btnPrefab, _btnParent.transform) as GameObject;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;

				LobbyMapBtn btn = obj.GetComponent<LobbyMapBtn>();
				if (btn != null)
				{
					_btnList.Add(btn);
				}
			}
			else
			{
				_btnList[i].gameObject.SetActive(true);
			}

			_btnList[i].SetInfo(LobbyMapInfoTool.Instance.ImageFolderNames[i], null);
		}

		for (; i < _btnList.Count; i++)
		{
			_btnList[i].gameObject.SetActive(false);
		}

		_btnParent.repositionNow = true;
	}

	/// <summary>
	/// CreateDecoBtn
	/// * 등록할 이미지의 종류 리스트 구성하기
	/// </summary>
	private void CreateDecoBtn()
	{
		// Uses the same pooling as CreateTextureBtn, with one button per deco atlas, each carrying
		// its atlas.
		int i = 0;
		for (; i < Singleton<ChapterManager>.Instance.DecoAtlasList.Count; i++)
		{
			if (i >= _btnList.Count)
			{
				var obj = UnityEngine.Object.Instantiate(_btnPrefab, _btnParent.transform) as GameObject;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;

				LobbyMapBtn btn = obj.GetComponent<LobbyMapBtn>();
				if (btn != null)
				{
					_btnList.Add(btn);
				}
			}
			else
			{
				_btnList[i].gameObject.SetActive(true);
			}

			_btnList[i].SetInfo(Singleton<ChapterManager>.Instance.DecoAtlasList[i].name, Singleton<ChapterManager>.Instance.DecoAtlasList[i]);
		}

		for (; i < _btnList.Count; i++)
		{
			_btnList[i].gameObject.SetActive(false);
		}

		_btnParent.repositionNow = true;
	}

	public void SetViewToShowImage(string folderName)
	{
		// Switches to the image panel, makes folderName the key, clears the search text and
		// rebuilds the list.
		RefreshInfoRootObjects_Lobby(eInfoObjectType_Lobby.Image);

		_selectKey = folderName;

		_ipImageFilename.value = string.Empty;
		OnValueChangeImageFilenameSearch();
	}

	public void OnValueChangeImageFilenameSearch()
	{
		// A null result leaves the grid untouched. Otherwise the pool grows as needed, one item
		// per name is shown and the rest are hidden, and each item is filled and marked if it
		// matches the chapter's current texture.
		_searchFilenameList = LobbyMapInfoTool.Instance.GetFileNameList(_selectKey, _ipImageFilename.value);
		if (null == _searchFilenameList)
			return;

		Logger.Log("search key: " + _ipImageFilename.value + ", count: " + _searchFilenameList.Count);

		for (int i = 0; i < _searchFilenameList.Count; i++)
		{
			if (i >= _objectList.Count)
			{
				var obj = UnityEngine.Object.Instantiate(_imagePrefab, _imageGrid.transform) as GameObject;
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localScale = Vector3.one;

				LobbyMapImage btn = obj.GetComponent<LobbyMapImage>();
				if (btn != null)
				{
					btn.gameObject.SetActive(true);
					_objectList.Add(btn);
				}
			}
			else
			{
				if (_objectList[i] != null)
					_objectList[i].gameObject.SetActive(true);
			}
		}

		for (int i = _searchFilenameList.Count; i < _objectList.Count; i++)
		{
			if (_objectList[i] != null)
				_objectList[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < _searchFilenameList.Count; i++)
		{
			if (_objectList[i] != null)
			{
				_objectList[i].SetInfo(_searchFilenameList[i]);
				if (IsSelectTexture(_searchFilenameList[i]) == true)
				{
					_objectList[i].Select();
				}
				else
				{
					_objectList[i].UnSelect();
				}
			}
		}

		_imageGrid.repositionNow = true;
	}

	/// <summary>
	/// OnTextBtn_Lobby
	/// </summary>
	public void OnTextBtn_Lobby()
	{
		RefreshInfoRootObjects_Lobby(eInfoObjectType_Lobby.Text);

		// With no chapter open, the fields keep their old values.
		if (null != selectChapter)
		{
			_indexColor.value = selectChapter.ChapterIdColor.ToString();
			_titleLabel.value = selectChapter.ChapterTitle.ToString();
			_titleColor.value = selectChapter.ChapterTitleColor.ToString();
			_titlePositionX.value = selectChapter.ChapterTitlePosition.x.ToString();
			_titlePositionY.value = selectChapter.ChapterTitlePosition.y.ToString();
			_maxStageColor.value = selectChapter.MaxStageColor.ToString();
			_constellationIndex.value = selectChapter.ConstellationId.ToString();
			_transportPrefabName.value = selectChapter.TranportTexture;
		}
	}

	/// <summary>
	/// OnAnimationBtn_Lobby
	/// </summary>
	public void OnAnimationBtn_Lobby()
	{
		RefreshInfoRootObjects_Lobby(eInfoObjectType_Lobby.Animation);

		if (null != selectChapter)
		{
			particlePrefabName.value = selectChapter.ParticlePrefabName;
		}

		// Re-applies both toggle states so the sub-panels match them.
		OnAnimationAnimToggle();
		OnAnimationSpriteAnimationToggle();
	}

	public void OnAnimationAnimToggle()
	{
		_animPivot.SetActive(_tgAnim.value);
		_animFilename.SetActive(_tgAnim.value);

		// Turning animation on restores the sprite toggle's original Y and unchecks any pivot and
		// filename choice. It then clears the chosen file and rebuilds the list from an empty
		// search; turning it off only re-lays out the grid.
		if ( _tgAnim.value)
		{
			_tgSpriteAnimation.transform.localPosition = new Vector3(0, _oldSpriteAnimationPos, 0);
			UIToggle toggle = UIToggle.GetActiveToggle(Convert.ToInt32(ToggleIndex_Lobby.eAnimPivot));
			if (null != toggle)
			{
				toggle.Set(false, true);
			}

			toggle = UIToggle.GetActiveToggle(Convert.ToInt32(ToggleIndex_Lobby.eAnimFilename));
			if (null != toggle)
			{
				toggle.Set(false, true);
				_strAnimFilename = string.Empty;
			}


			_ipAnimFilename.value = string.Empty;
			OnValueChangeAnimFilenameSearch();
		}
		else
		{
			_gridAnimation.repositionNow = true;
		}
	}

	public void OnAnimationSpriteAnimationToggle()
	{
		_spriteAnimation.SetActive(_tgSpriteAnimation.value);
	}

	/// <summary>
	/// OnAnimationAnimFilenameToggle
	/// </summary>
	public void OnAnimationAnimFilenameToggle()
	{
		// Reacts to the toggle that fired. UpdateAnimFilenameItem set that toggle's GameObject
		// name to its filename, so the name is the chosen file; unchecking does nothing.
		if (null != UIToggle.current && true == UIToggle.current.value)
		{
			UIToggle.current.activeSprite.color = Color.white;
			_strAnimFilename = UIToggle.current.name;
		}
	}

	/// <summary>
	/// OnValueChangeAnimFilenameSearch
	/// * 입력폼에 입력된 값에 따른 리스트 구성하기
	/// * 검색 스타일 ex: oo_, oo_nn
	/// </summary>
	public void OnValueChangeAnimFilenameSearch()
	{
		// Uses the same negative-index scheme as the info list. Row parts are found once by the
		// child names Checkmark and Filename.
		_searchFilenameList = LobbyMapInfoTool.Instance.GetFileNameList("Animations", _ipAnimFilename.value);

		Logger.Log("search key: " + _ipAnimFilename.value + ", count: " + _searchFilenameList.Count);

		_wrapcontentAnimFilename.minIndex = (_searchFilenameList.Count - 1) * -1;
		_wrapcontentAnimFilename.maxIndex = 0;

		if (_arrAnimFileObj == null)
		{
			_arrAnimFileObj = new AnimFilenameObj[_wrapcontentAnimFilename.transform.childCount];
			for (int i = 0; i < _wrapcontentAnimFilename.transform.childCount; ++i)
			{
				var t = _wrapcontentAnimFilename.transform.GetChild(i);
				_arrAnimFileObj[i]._toggle = t.GetComponent<UIToggle>();
				_arrAnimFileObj[i]._checkmark = t.Find("Checkmark").GetComponent<UISprite>();
				_arrAnimFileObj[i]._filename = t.Find("Filename").GetComponent<UILabel>();
			}

			_wrapcontentAnimFilename.onInitializeItem = UpdateAnimFilenameItem;
		}

		for (int i = 0; i < _arrAnimFileObj.Length; i++)
		{
			if (i < _searchFilenameList.Count)
			{
				_arrAnimFileObj[i]._toggle.gameObject.SetActive(true);
			}
			else
			{
				_arrAnimFileObj[i]._toggle.gameObject.SetActive(false);
			}
		}

		UpdateAnimationList();
	}

	void UpdateAnimFilenameItem(GameObject go, int wrapIndex, int realIndex)
	{
		string strAnimFilename = _searchFilenameList[Mathf.Abs(realIndex)];

		if (strAnimFilename.Equals(_strAnimFilename))
		{
			_arrAnimFileObj[wrapIndex]._checkmark.color = Color.white;
		}
		else
		{
			// A checkmark with alpha 0 is hidden while its row stays. Renaming the toggle's object
			// lets OnAnimationAnimFilenameToggle read the filename back.
			_arrAnimFileObj[wrapIndex]._checkmark.color = new Color(1f, 1f, 1f, 0f);
		}

		_arrAnimFileObj[wrapIndex]._filename.text = strAnimFilename;
		_arrAnimFileObj[wrapIndex]._toggle.gameObject.name = strAnimFilename;
	}

	/// <summary>
	/// Updates the chapter image.
	/// </summary>
	private void UpdateChapterImage()
	{
		// Applies the panel's colour, alpha and type to each selected object; ImageType is read
		// again for each object.
		for (int i = 0; i < selectedObjectList.Count; i++)
		{
			DecoUIObject decoUIObject = selectedObjectList[i].GetComponent<DecoUIObject>();
			if (null != decoUIObject)
			{				
				decoUIObject.SetImage(ImageColor, ImageAlpha, ImageType);				
			}
		}
	}

	public void OnPositionModeToggle()
	{
		// Unchecking the group's active toggle with notification before checking the new one
		// leaves one toggle checked; the W, E and R keys call these handlers too.
		UIToggle toggle = UIToggle.GetActiveToggle(Convert.ToInt32(ToggleIndex_Lobby.eMapTransformMode));
		if (toggle != null)
		{
			toggle.Set(false, true);
		}
		_tgPosition.value = true;

		_mode = TransformMode.ePosition;
	}

	public void OnRotationModeToggle()
	{
		UIToggle toggle = UIToggle.GetActiveToggle(Convert.ToInt32(ToggleIndex_Lobby.eMapTransformMode));
		if (toggle != null)
		{
			toggle.Set(false, true);
		}
		_tgRotation.value = true;


		_mode = TransformMode.eRotation;
	}

	public void OnScaleModeToggle()
	{
		UIToggle toggle = UIToggle.GetActiveToggle(Convert.ToInt32(ToggleIndex_Lobby.eMapTransformMode));
		if (toggle != null)
		{
			toggle.Set(false, true);
		}
		_tgScale.value = true;

		_mode = TransformMode.eScale;
	}

	private eInfoObjectType_Lobby GetActivatedInfoObjectType_Lobby()
	{
		int nResult = -1;
		// Returns the index of the first active panel as the type, or Unknown (−1) when none is
		// active. Example: panels [off, on, on, off] give Image.
		for( int i = 0; i < _infoObjects_Lobby.Length; i++ )
		{
			if( _infoObjects_Lobby[ i ].activeSelf )
			{
				nResult = i;

				break;
			}
		}

		return (eInfoObjectType_Lobby)nResult;
	}

	private void RefreshInfoRootObjects_Lobby(eInfoObjectType_Lobby typeToEnable)
	{
		// Activates exactly one panel root and deactivates the others, which needs at least Max
		// (4) entries in _infoObjects_Lobby.
		for (int i = 0; i < (int)eInfoObjectType_Lobby.Max; i++)
		{
			if (i == (int)typeToEnable)
			{
				_infoObjects_Lobby[i].SetActive(true);
			}
			else
			{
				_infoObjects_Lobby[i].SetActive(false);
			}
		}
	}
}
