/*
 * Runs an in-scene editor for a constellation's star layout. Each frame, while the static
 * touchable flag is on, mouse presses are ray-cast against the box colliders of the
 * StarController's star objects. A left press on a selected star drags it, a click toggles
 * selection, and a right click deletes the star or, over empty space, creates one. OnOpen or
 * New_Constellation loads a ConstellationInfoData, passes it to the StarController and enables
 * input; every create or delete calls SetConstellationMapController, which refreshes the version
 * label and whichever panel is active, the star list or the image picker. Save_Constellation
 * copies star data and positions back into the loaded data, asks for confirmation in a popup, then
 * stores it and resets the editor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Momo.ConstantValues;
using DorroRa;
using DorroRa.Data;
using UnityEngine;

public class ConstellationMapController : Singleton<ConstellationMapController> {
		// 컨트롤러 한개로 추사용도 줄여서 처리하기
		#region Common

		[Space(10)]
		[Header("SHOW COMMON")]
		[SerializeField]
		private StarController _starController;

		[SerializeField]
		private UILabel _version;

		/// <summary>
		/// World position of the dragged star at press time; the drag adds the cursor's world-space
		/// movement to it, so the star keeps its offset from the cursor.
		/// </summary>
		private Vector3 _selectOldPosition		= Vector3.zero;
		private Vector3 _selectCurrentPosition	= Vector3.zero;

		private LargerStarObject		_selectObject		= null;
		private List<LargerStarObject>	_selectObjectList	= new List<LargerStarObject>();

		/// <summary>
		/// Mouse screen position at button down. It is the drag origin, and it is compared with the
		/// release position to tell a click from a drag.
		/// </summary>
		private Vector3 _oldPosition		= Vector3.zero;
		private Vector3 _currentPosition	= Vector3.zero;

		/// <summary>
		/// Static, so every instance shares it and other code can toggle it through
		/// isTouchableState without the singleton; Update ignores all mouse input while it is
		/// false.
		/// </summary>
		private static bool _isTouchableState = true;	// inGame에서 이벤트처리 중일때 false, 아닐때 true
		/// <summary>
		/// Compares c2 to c1, so the sort puts the highest NGUI raycast depth first, which RayCast
		/// then picks as element 0.
		/// </summary>
		private static int CompareByDepthDescending<T>(Hits c1, Hits c2) where T : Component { return c2._depth.CompareTo(c1._depth);}

		private Hits _hits = new Hits();
		/// <summary>
		/// One collider hit: the hit object, its NGUI raycast depth used for sorting, and the hit
		/// point in the object's local space.
		/// </summary>
		private struct Hits {
				public GameObject _go;
				public float _depth;
				public Vector3 _localHit;
		}
		/// <summary>
		/// Reused by RayCast, which clears it on each call instead of allocating a new list per
		/// click.
		/// </summary>
		private List<Hits> _hitList = new List<Hits>();
		
		public static bool isTouchableState {
				get {
						return _isTouchableState;
				}
				set {
						_isTouchableState = value;
				}
		}

		private bool _isClicked = false;	// 클릭했을 때 이벤트 Coroutine 실행중 한 번 더 들어가는 것 방지
		
		public StarController starController {
				get { return _starController; }
		}

		private ConstellationInfoData _selectConstellation = null;	// 선택된 Chapter를 저장 해 둠
		
		private List<string> _searchFilenameList;	// 텍스쳐 정보들을 저장해두고 Refresh때 정보를 지운 후 최초 키워드를 검색해 둔 리스트를 이 리스트에 다시 저장.
		
		[Space(10)]
		[SerializeField]
		private UnityEngine.Object _imagePrefab;
		/// <summary>
		/// Needs _selectConstellation to be set by OnOpen or New_Constellation first, because it
		/// reads its _version.
		/// </summary>
		public void SetConstellationMapController()
		{
			_version.text = "Version: " + _selectConstellation._version;
			
			Update_Constellation();
		}

		#endregion
		#region Show ChapterInfo

		[Space(10)]
		[Header("SHOW INFO")]
		[SerializeField]
		private UIWrapContent _wrapContentInfo_Constellation;		// 추사와 Chapter의 info가 표현되는게 아예 다르니까 wrapContent를 따로 만들었음 테이블로 가능하든가 커스터마이즈하는게 맞을듯
		private LobbyMapInfo_Constellation[] _lobbyMapInfoObj_Constellation;

		public void OnSetBtn()
		{
			Set_Constellation();
		}

		public void OnSaveBtn()
		{
			Save_Constellation();
		}
		#endregion
		#region MakeStage

		private void Update() {
				if (_isTouchableState) {
						// 키보드 이벤트
						UpdateKeyEvent();
			
						// 마우스 이벤트
						UpdateMouseLeftButtonEvent(); //Left 
						UpdateMouseRightButtonEvent();//Right
				}
		}

		private void UpdateKeyEvent() {
		}


		/// <summary>
		/// Mouse Left Button Touch Event Update
		/// </summary>
		private void UpdateMouseLeftButtonEvent() {
				//mouse left button pressed down
				if (Input.GetMouseButtonDown(0)) {
						// A press is ignored while a target from an earlier press is still held,
						// for example while the other button is down, so only one gesture runs at
						// a time.
						if (_selectObject != null) {
								return;
						}

						_oldPosition = Input.mousePosition;
						// Pressing on a star that is already selected starts a drag at once;
						// pressing on an unselected star only records it, and selection waits for
						// the release.
						_selectObject = RayCast<LargerStarObject>(Input.mousePosition);
						if (_selectObject != null) {
								if (_selectObjectList.Contains(_selectObject)) {
										DragObject();
								}
						}
				}

				//mouse left button pressed up
				if (Input.GetMouseButtonUp(0)) {
						if (_selectObject != null) {
								// Stopping by name only works because DragObject started the
								// coroutine with the same string.
								StopCoroutine("OnDragObject");
								// Exact equality means any movement counts as a drag: press at
								// (100,200) and release at (101,200) leaves the selection
								// unchanged.
								if (_oldPosition.Equals(Input.mousePosition)) {
										if (_selectObjectList.Contains(_selectObject)) {
												if (Input.GetMouseButtonUp(0)) {
														UnSelectObject();
												}
										} else {
												SelectObject();
										}
								}
						}
						// Clearing the target also ends the OnDragObject loop and lets the next
						// press through.
						_selectObject = null;
				}
		}
		
		/// <summary>
		/// Mouse Right Button Touch Event Update
		/// </summary>
		private void UpdateMouseRightButtonEvent() {
				//mouse right button pressed down
				if (Input.GetMouseButtonDown(1)) {
						if (_selectObject != null) {
								return;
						}
				
						_oldPosition = Input.mousePosition;
						// A right press only records the target; it never starts a drag.
						_selectObject = RayCast<LargerStarObject>(Input.mousePosition);
				}

				//mouse right button pressed up
				if (Input.GetMouseButtonUp(1)) {
						// With no star under the press, releasing creates a star whether or not
						// the mouse moved.
						if (_selectObject != null) {
								StopCoroutine("OnDragObject");
								if (_oldPosition.Equals(Input.mousePosition)) {
										// A right click on a selected star unselects it and then
										// tries to delete it, so a fixed star ends up unselected
										// but still present.
										if (_selectObjectList.Contains(_selectObject)) {
												//스몰 스타 객체 선택일 때
												UnSelectObject();
												DeleteObject();
										} else {

												SelectObject();
										}
								}
						} else {
								//생성
								CreateObject();
						}

						_selectObject = null;
				}
		}

		/// <summary>
		/// 입력한 LargerStarObject 가 선택되어 있는지 확인합니다.
		/// </summary>
		/// <param name="starObject">체크 할 객체</param>
		/// <returns></returns>
		public bool IsSelectObject(LargerStarObject starObject) {
				if (_selectObjectList.Contains(starObject)) {
						return true;
				}
				return false;
		}

		/// <summary>
		/// 선택한 LargerStarObject 를 선택합니다.
		/// </summary>
		/// <param name="starObject">체크 할 객체(null 일시 선택 한 객체)</param>
		public void SelectObject(LargerStarObject starObject = null) {
				// _isClicked is true only while this body runs, so a nested call made during
				// SelectObj returns without adding anything.
				if (_isClicked) {
						return ;
				}
				_isClicked = true;
				if (starObject != null) {
						// Add does not filter duplicates; the mouse handlers only get here for
						// stars that Contains reported as unselected.
						_selectObjectList.Add(starObject);
						starObject.SelectObj();
				} else {
						// A null argument means the star under the current press, so _selectObject
						// must be non-null on this path.
						_selectObjectList.Add(_selectObject);
						_selectObject.SelectObj();

				}

				_isClicked = false;
		}

		/// <summary>
		/// 선택한 LargerStarObject 를 선택을 해제합니다.
		/// </summary>
		/// <param name="starObject">체크 할 객체(null 일시 선택 한 객체)</param>
		public void UnSelectObject(LargerStarObject starObject = null) {
				if (_isClicked) {
						return;
				}
				_isClicked = true;
				if (starObject != null) {
						// List.Remove removes only the first matching entry.
						_selectObjectList.Remove(starObject);
						starObject.UnSelectObj();
				} else {
						_selectObjectList.Remove(_selectObject);
						_selectObject.UnSelectObj();
				}

				_isClicked = false;
		}

		/// <summary>
		/// 오브젝트를 생성합니다.
		/// </summary>
		private void CreateObject() {
				// The new star is instantiated under StarRoot and registered in LargerStarObjects,
				// which is the list RayCast tests and the info panel counts.
				GameObject obj = Momo.MomoExtension.CreateInstance(ChapterManager.Instance.LargerStarPrefab, _starController.StarRoot);
				if (null != obj) {
						LargerStarObject starObject = obj.GetComponent<LargerStarObject>();
						if (null != starObject) {
								starObject.Initialze();
								starObject.gameObject.SetActive(true);
								starObject.SetStarObject();
								_starController.LargerStarObjects.Add(starObject);

						}
				}
				// The map refresh runs even when instantiation returned null.
				SetConstellationMapController();
		}

		/// <summary>
		/// 선택 된 스몰 오브젝트에 대해 삭제합니다.
		/// </summary>
		private void DeleteAllObject() {
				// Walks backwards because entries are removed during the loop; fixed stars are
				// skipped, so they stay selected.
				for (int i = _selectObjectList.Count - 1; i >= 0; i--) {
						if (_selectObjectList[i].FixedObject) {
								continue;
						}

						_starController.DeleteObject(_selectObjectList[i]);
						_selectObjectList.Remove(_selectObjectList[i]);
				}

				SetConstellationMapController();
		}

		/// <summary>
		/// 입력받은 좌표의 스몰 오브젝트를 삭제합니다.
		/// </summary>
		private void DeleteObject() {
				// Returns without deleting for no target or a FixedObject; in the right-click path
				// the star has already been unselected by then.
				if (null == _selectObject) {
						return;
				}
				if (_selectObject.FixedObject) {
						return;
				}
				_starController.DeleteObject(_selectObject);
				_selectObjectList.Remove(_selectObject);
				SetConstellationMapController();
		}

		/// <summary>
		/// 드래그 하는 오브젝트의 움직임을 처리해줍니다.
		/// </summary>
		private void DragObject() {
				// Unity's implicit bool test also treats a destroyed object as false.
				if (_selectObject) {
						if (_selectObjectList.Contains(_selectObject).Equals(true)) {
								_selectOldPosition = _selectObject.transform.position;
								StartCoroutine("OnDragObject");
						}
				}
		}

		/// <summary>
		/// Smaller Object 를 드래그하는 Coroutine
		/// </summary>
		/// <returns></returns>
		IEnumerator OnDragObject() {
				// Runs once per frame until the button-up handler clears _selectObject or stops
				// this coroutine.
				while (_selectObject != null) {
						_currentPosition = Input.mousePosition;
						// Both screen points go through the same camera, so the difference is a
						// world-space offset; moving the cursor 50 px right shifts the star by the
						// world width of 50 px from where it started.
						Vector3 dist = UICamera.mainCamera.ScreenToWorldPoint(_currentPosition) - UICamera.mainCamera.ScreenToWorldPoint(_oldPosition);
						_selectObject.transform.position = _selectOldPosition + dist;

						_selectCurrentPosition = _selectObject.transform.localPosition;
						
						// Smaller stars move on screen only, while every other star type also
						// records its new local position in its StarData.
						if (_selectObject.StarType != eStarType.eStarType_SmallerStarObject) {
								_selectObject.StarData.Position = _selectCurrentPosition;
						}

						// Yielding hands control back until the next frame.
						yield return true;
				}

				yield break;
		}
		/// <summary>
		/// 입력받은 포지션을 rayCast 하여 오브젝트 반환
		/// </summary>
		/// <typeparam name="T"> GameObject 의 component 검사</typeparam>
		/// <param name="inPos">rayCast 할 위치</param>
		/// <returns>입력받은 방향으로 레이캐스팅하여 가장 먼저 검출된 오브젝트를 반환 null 일시 검출된 오브젝트 없음</returns>
		private T RayCast<T>(Vector3 inPos) where T : Component {
				// Only stars listed in LargerStarObjects are tested, each through its own
				// BoxCollider; stars without one are skipped.
				int starCount = _starController.LargerStarObjects.Count;
				_hitList.Clear();
				Hits hits;
				
				// The ray length is the camera's clip range; for example near 0.1 and far 100 give
				// 99.9.
				float depth = UICamera.currentCamera.farClipPlane - UICamera.currentCamera.nearClipPlane;
				Ray ray = UICamera.currentCamera.ScreenPointToRay(inPos);
				for (int i = 0; i < starCount; i++) {
						BoxCollider boxCollider = _starController.LargerStarObjects[i].gameObject.GetComponent<BoxCollider>();
						if (boxCollider == null) {
								continue;
						}
						RaycastHit hit;
						if (boxCollider.Raycast(ray, out hit, depth)) {
								hits._go = hit.collider.gameObject;
								hits._depth = NGUITools.CalculateRaycastDepth(hits._go);
								hits._localHit = hits._go.transform.InverseTransformPoint(hit.point);
								_hitList.Add(hits);
						}
				}

				int hitCount = _hitList.Count;
				if (hitCount.Equals(0)) {
						return null;
				}

				// After sorting, index 0 has the highest depth. If that object lacks T, the result
				// is null even when a lower hit has it.
				_hitList.Sort(CompareByDepthDescending<T>);
				T compo = _hitList[0]._go.GetComponent<T>();
				if (compo != null) {
						return compo;
				}

				return null;
		}
		#endregion

		private void Start()
		{
				InitializeConstellationMapController();
		}
		private void InitializeConstellationMapController()
		{
				// Drops the loaded data, destroys the stars through the StarController, clears all
				// selection and shows the Info panel; the coroutine then hides the editor.
				_selectConstellation = null;
				_starController.DeleteAllObject();
				_selectObject = null;
				_selectObjectList.Clear();
				RefreshInfoRootObjects_Constellation(eInfoObjectType_Constellation.Info);
				StartCoroutine(OnInitializeConstellation());
		}

		private IEnumerator OnInitializeConstellation() {
				// Waits one fixed step before turning off input and the GameObject; deactivating
				// it also stops its coroutines, including a running drag.
				yield return new WaitForFixedUpdate();

				_isTouchableState = false;
				gameObject.SetActive(false);
		}

		/// <summary>
		/// Closing discards unsaved edits, because initialisation clears the loaded data and
		/// deletes every star object.
		/// </summary>
		public void OnCloseClick() {
				InitializeConstellationMapController();
		}
		#region SmallerObject

		[SerializeField]
		private GameObject[] _infoObjects_Constellation				= new GameObject[0];
		
		enum ToggleIndex_Constellation
		{
				eStar = 10,
		};

		/// <summary>
		/// Info and Image are indexes into _infoObjects_Constellation, and Max is how many entries
		/// the refresh loop touches, so the array needs at least two. Unknown is what an index of
		/// -1 converts to when no panel is active.
		/// </summary>
		private enum eInfoObjectType_Constellation
		{
				Unknown = -1,
				Info = 0,
				Image = 1,
				Max = 2,
		};

		public ConstellationInfoData selectConstellation {
				get { return _selectConstellation; }
		}
		
		private string _imageName = string.Empty;	// 이미지 선택창에서 이미지 클릭시 감별 위해 임의로 만든 string. 각 이미지마다 해당 키값으로 판별해서 컬러가 들어갈지 texture가 들어갈지 결정함
		private string _selectKey = "Constellation";	// 선택된 폴더 key.
		public string imageName
		{
				get { return _imageName;}
				set { _imageName = value;}
		}
		public string selectKey
		{
				get { return _selectKey;}
				set { _selectKey = value;}
		}

		/// <summary>
		/// When no panel is active the type is Unknown and neither panel refreshes.
		/// </summary>
		private void Update_Constellation()
		{
				switch (GetActivatedInfoObjectType_Constellation())
				{
						case eInfoObjectType_Constellation.Info:
								OnInfoBtn_Constellation();
						break;
						case eInfoObjectType_Constellation.Image:
								OnImageBtn_Constellation();
						break;
				}
		}
		/// <summary>
		/// Chapter를 생성 시 호출 됩니다.
		/// </summary>
		public void New_Constellation() {
				this._selectConstellation = new ConstellationInfoData(ChapterDataManager.Instance.NewConstellationInfo());

				Logger.Log("[New_Lobby]chapter Lv." + this._selectConstellation._constellationId + " create.");

				if (this._selectConstellation != null) {
						_isTouchableState = true;
						gameObject.SetActive(true);
						// The StarController gets the data before the refresh, so
						// LargerStarObjects is filled when the info list is sized from it.
						_starController.SetStarController(this._selectConstellation);
						SetConstellationMapController();
				}
		}
		
		/// <summary>
		/// Constellation를 open 할 때 호출 됩니다. index에 맞는 Constellation 정보를 가져와서 호출 함
		/// </summary>
		/// <param name="index">Constellation 번호</param>
		public void OnOpen(int index) {
				this._selectConstellation = new ConstellationInfoData(ChapterDataManager.Instance.GetConstellationInfo(index));

				if (this._selectConstellation != null) {
						_isTouchableState = true;
						gameObject.SetActive(true);
						this._starController.SetStarController(this._selectConstellation);

						// Looks for a chapter whose ConstellationId matches; only when one exists
						// is the chapter title set and the static index colour changed to cyan.
						var chapterInfo = ChapterDataManager.Instance.GetChapterInfo((ChapterInfoData data) => data.ConstellationId == this._selectConstellation._constellationId);
						if(chapterInfo != null)
						{
								DiaryStarViewController.ConstellationIndexText = Color.cyan;
								this._starController.SetChapterTitle(chapterInfo.ChapterId);
						}
						
						// Reads _starDataList[i] for each star object, so the data must hold at
						// least as many entries as LargerStarObjects, in the same order.
						for (var i = 0; i < _starController.LargerStarObjects.Count; i++)
						{
								_starController.LargerStarObjects[i].SetStagePos(this._selectConstellation._starDataList[i].NodeID);
						}
						SetConstellationMapController();
				} else {
						Logger.LogError("error constellation " + index + " is null!");
				}
		}
		private void Set_Constellation()
		{
				// In the Info case, Set is called on every cached row, active or not; this relies
				// on OnInfoBtn_Constellation having built the row array. The Image case does
				// nothing, and SetSmallerStarObjects runs in both cases.
				eInfoObjectType_Constellation infoObject = GetActivatedInfoObjectType_Constellation();
				switch (infoObject)
				{
						case eInfoObjectType_Constellation.Info:
						for (int i = 0; i < _lobbyMapInfoObj_Constellation.Length; i++)
						{
								_lobbyMapInfoObj_Constellation[i].Set();
						}
						break;
						
						case eInfoObjectType_Constellation.Image:
						
						break;
				}
				this._starController.SetSmallerStarObjects();
		}

		private void Save_Constellation()
		{
				string msg = string.Empty;
		
				if (this._selectConstellation != null)
				{
						// The star list and the reward and title positions are copied into the
						// data before the popup opens, so they are already in memory when the user
						// answers.
						this._selectConstellation._starDataList = _starController.GetStarInfoDataList();
						this._selectConstellation._rubyPosition = starController.RewardRoot.transform.localPosition;
						this._selectConstellation.titlePosition = starController.TitleText.transform.localPosition;
						msg = "The stars have " + this._selectConstellation._starDataList.Count + " count in the Constellation. Save?";
				}
				else
				{
						msg = "The constellations have " + ChapterDataManager.Instance.ConstellationInfoCount + " count. Save?";
				}
				// The callback stores the data and, if the editor is still open, resets it through
				// OnCloseClick.
				PopupManager.Instance.OpenSystemPopup(msg, () => {
						ChapterDataManager.Instance.SetConstellationInfo(this._selectConstellation);				
						if (gameObject.activeSelf)
						{
								OnCloseClick();
						}
						return;
				});
		}
		#endregion
		#region InfoChange
		public void OnInfoBtn_Constellation() {
				RefreshInfoRootObjects_Constellation(eInfoObjectType_Constellation.Info);
				// The wrap range runs from -(n-1) to 0. With 5 stars it is -4..0, and
				// UpdateInfoItem_Constellation takes Abs(realIndex) to reach stars 0..4.
				this._wrapContentInfo_Constellation.minIndex = (_starController.LargerStarObjects.Count - 1) * -1;
				this._wrapContentInfo_Constellation.maxIndex = 0;
				// The rows are built once from the wrap content's children; a child without the
				// component leaves a null slot.
				if (_lobbyMapInfoObj_Constellation == null) {
						_lobbyMapInfoObj_Constellation = new LobbyMapInfo_Constellation[this._wrapContentInfo_Constellation.transform.childCount];

						for (int i = 0; i < this._wrapContentInfo_Constellation.transform.childCount; i++) {
								LobbyMapInfo_Constellation obj = (this._wrapContentInfo_Constellation.transform.GetChild(i)).GetComponent<LobbyMapInfo_Constellation>();
								if (obj != null) {
										_lobbyMapInfoObj_Constellation[i] = obj;
								}
						}

						// NGUI calls this whenever it moves a row to a new index, so each row
						// shows the star for its current position.
						this._wrapContentInfo_Constellation.onInitializeItem = UpdateInfoItem_Constellation;
						
				}

				for (int i = 0; i < this._lobbyMapInfoObj_Constellation.Length; i++) {
						// Rows beyond the star count are hidden; with 8 children and 5 stars, rows
						// 5 to 7 are off.
						if (i < _starController.LargerStarObjects.Count)
						{
								_lobbyMapInfoObj_Constellation[i].gameObject.SetActive(true);
						}
						else
						{
								_lobbyMapInfoObj_Constellation[i].gameObject.SetActive(false);
						}
				}
				_wrapContentInfo_Constellation.SortAlphabetically();
		}

		void UpdateInfoItem_Constellation(GameObject go, int wrapIndex, int realIndex) {
				// wrapIndex picks the on-screen row, and the absolute realIndex picks the star it
				// should show.
				_lobbyMapInfoObj_Constellation[wrapIndex].UpdateLobbyMapInfo(_starController.LargerStarObjects[Mathf.Abs(realIndex)]);
		}



		#endregion
		#region OnShowImageList

		[Space(10)]
		[Header("SHOW IMAGE")]
		
		[SerializeField]
		private UIToggle[] _tgStar = new UIToggle[3];	// Star 선택 토글. ToggleIndex_Constellation에 해당되는 토글 선택됐을때 이미지 변경함
		

		private List<LobbyMapImage> _objectList = new List<LobbyMapImage>();// 만든 오브젝트 리스트 나중에 오브젝트 살리고 끄려고 갖고있음. 텍스쳐 이미지 찾는 배열하고 동기화 시켜줌. 새로 찾았을 때 index가 넘어가면 오브젝트 새로 만듬.
		
		[SerializeField]
		private UIGrid _imageGrid;

		[SerializeField]
		private UIInput _ipImageFilename;
		
		public void UpdateConstellationTexture()
		{
				// Strips the colour suffixes so both variants map to one base name, for example
				// "Leo_black" becomes "Leo".
				string temp = imageName.Replace("_black", string.Empty);
				temp = temp.Replace("_white", string.Empty);
				this._selectConstellation._constellationTexture = temp;

				_starController.SetConstellationTexture(temp);
		}


		/// <summary>
		/// 이미지 버튼 클릭 시 호출 됩니다.
		/// </summary>
		public void OnImageBtn_Constellation() {
				SetViewToShowImage(_selectKey);
		}

		/// <summary>
		/// 입력한 파일명이 포함된 파일을 출력합니다.
		/// </summary>
		private void SetViewToShowImage(string folderName) {
				RefreshInfoRootObjects_Constellation(eInfoObjectType_Constellation.Image);
				// Switches to the Image panel, stores the folder key and clears the search box,
				// then searches that folder with an empty filter.
				_selectKey = folderName;
				_ipImageFilename.value = string.Empty;
				
				OnValueChangeImageFilenameSearch();
		}

		public void OnValueChangeImageFilenameSearch() {
				// A null result returns early and leaves the current tiles unchanged.
				_searchFilenameList = LobbyMapInfoTool.Instance.GetFileNameList(_selectKey, _ipImageFilename.value);

				if (_searchFilenameList == null) {
						return;
				}
				Logger.Log("search key: " + _ipImageFilename.value + ", count: " + _searchFilenameList.Count);

				for (int i = 0; i < _searchFilenameList.Count; i++) {
						// Tiles are pooled. An index past the pool instantiates a new tile, which
						// is only added if it carries LobbyMapImage; existing tiles are just
						// reactivated.
						if (i >= _objectList.Count) {
								GameObject obj = Instantiate(_imagePrefab, _imageGrid.transform) as GameObject;
								obj.transform.localPosition = Vector3.zero;
								obj.transform.localScale = Vector3.one;
								LobbyMapImage ImageObject = obj.GetComponent<LobbyMapImage>();
								if (ImageObject != null) {
										ImageObject.gameObject.SetActive(true);
										_objectList.Add(ImageObject);
								}
								continue;
						}

						if (_objectList[i] != null) {
								_objectList[i].gameObject.SetActive(true);
						}


				}
			
				// Pooled tiles beyond the result count are hidden, not destroyed; a pool of 12
				// with 7 results hides tiles 7 to 11.
				for (int i = _searchFilenameList.Count; i < _objectList.Count; i++) {
						if (_objectList[i] != null) {
								_objectList[i].gameObject.SetActive(false);
						}
						
				}
			
				// Each shown tile gets its file name, and the one equal to the current
				// constellation texture name is highlighted.
				for (int i = 0; i < _searchFilenameList.Count; i++) {
						if (_objectList[i] != null) {
								_objectList[i].SetInfo(_searchFilenameList[i]);
								if (_starController.constellationData._constellationTexture == _searchFilenameList[i])
								{
										_objectList[i].Select();
								}
								else
								{
										_objectList[i].UnSelect();
								}
						}
				}
				// Tells the grid to lay out the active tiles again after the visibility changes.
				_imageGrid.repositionNow = true;
		}

		
		public eStarShape GetStarShape() {
				// The first toggle that is on decides the result, and its array index is cast
				// straight to eStarShape; with none on, the result is eUnknown.
				for (int i = 0; i < _tgStar.Length; i++) {
						if (_tgStar[i].value) {
								return (eStarShape) i;
						}
				}
				return eStarShape.eUnknown;
		}

		#endregion
		#region Utility


		/// <summary>
		/// 현재 활성화 되어있는 info 오브젝트 타입을 반환합니다.
		/// </summary>
		/// <returns>타입</returns>
		private eInfoObjectType_Constellation GetActivatedInfoObjectType_Constellation() {
				// The first active panel wins; with none active the index stays -1, which becomes
				// Unknown.
				int index = -1;
				for (int i = 0; i < _infoObjects_Constellation.Length; i++) {
						if (_infoObjects_Constellation[i].activeSelf) {
								index = i;
								break;
						}
				}
				
				return (eInfoObjectType_Constellation) index;
		}
		
		/// <summary>
		/// 입력한 정보창만 활성화합니다.
		/// </summary>
		/// <param name="typeToEnable">활성화 할 정보창 타입</param>
		private void RefreshInfoRootObjects_Constellation(eInfoObjectType_Constellation typeToEnable) {
				// Afterwards only the requested panel among the first Max entries is active;
				// passing Unknown turns them all off.
				for (int i = 0; i < (int)eInfoObjectType_Constellation.Max; i++) {
						if (i == (int) typeToEnable) {
								_infoObjects_Constellation[i].SetActive(true);
						}
						else {
								_infoObjects_Constellation[i].SetActive(false);
						}
				}
		}
		#endregion
}
