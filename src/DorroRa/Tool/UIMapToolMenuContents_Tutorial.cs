/*
 * Drives the tutorial tab of the map tool, which edits and plays a scripted node sequence. Awake
 * wires the three buttons and finds missing panels among the children. Open switches MapInfoTool
 * into tutorial mode and installs a callback that copies the node list into the simulation system
 * and returns its JSON. Closed undoes both, but only if the tab was opened. Play and preview are
 * two independent toggles; RefreshOptions stops whichever is running, then reloads the simulation
 * from the current map and rebuilds the list.
 */
using UnityEngine;
using DorroRa.InGame.Controllers;
using DorroRa.InGame;


namespace DorroRa.Tool{
public class UIMapToolMenucontents_Tutorial : UIMapToolMenuContents {

	public UISimulationNodeList nodeListPanel;
	public SimulationSystem simulationSystem;
	public GameObject Btn_NewMap;
	public GameObject Btn_Play;
	public UISprite					playButtonSprite;

	public GameObject Btn_Preview;
	public UISprite					previewButtonSprite;
	public GameObject 				PreviewPopup;
	public UISimulationPreview 		uiPreview;

	bool _playToggle = false;
	/// <summary>
	/// Besides storing the flag, the setter swaps the button between its stop and play sprites and
	/// mirrors the value into MapInfoTool.
	/// </summary>
	public bool playToggle {
		get{
			return _playToggle;
		}
		set{
			_playToggle = value;
			if( _playToggle ){
				playButtonSprite.spriteName = "Star_btn_stop";
			}else{
				playButtonSprite.spriteName = "Star_btn_play";
			}
			playButtonSprite.MakePixelPerfect();

			MapInfoTool.instance.playToggle = value;
		}
	}


	bool _previewToggle = false;
	/// <summary>
	/// The popup's active state follows the flag, so showing the preview needs no separate call.
	/// </summary>
	public bool previewToggle {
		get{
			return _previewToggle;
		}
		set{
			_previewToggle = value;
			if( PreviewPopup != null ){
				PreviewPopup.SetActive(value);
			}
			if( _previewToggle ){
				previewButtonSprite.spriteName = "Star_btn_stop";
			}else{
				previewButtonSprite.spriteName = "Star_btn_play";
			}
			previewButtonSprite.MakePixelPerfect();
		}
	}
	
	// Use this for initialization
	void Awake () {
		if( Btn_Play != null ){
			// Clearing onClick first leaves this handler as the only one, even if Awake runs again
			// on the same listener.
			UIEventListener.Get(Btn_Play).onClick = null;
			UIEventListener.Get(Btn_Play).onClick += OnPlayButtonClicked;
		}
		if( Btn_NewMap != null ){
			UIEventListener.Get(Btn_NewMap).onClick = null;
			UIEventListener.Get(Btn_NewMap).onClick += OnNewMapButtonClicked;
		}
		if( Btn_Preview != null ){
			UIEventListener.Get(Btn_Preview).onClick = null;
			UIEventListener.Get(Btn_Preview).onClick += OnPreviewButtonClicked;
		}

		if(nodeListPanel == null){
			nodeListPanel= gameObject.GetComponentInChildren<UISimulationNodeList>(true);
		}
		if(simulationSystem == null){
			simulationSystem = gameObject.GetComponentInChildren<SimulationSystem>(true);
		}

		if( PreviewPopup != null ){
			PreviewPopup.SetActive(false);
		}
	}

	void InitScrollView(SimulationData data){
		nodeListPanel.InitScrollView(data);
	}

	/// <summary>
	/// Copies the node-list panel's nodes into the simulation system's own data, which is cleared
	/// first so the result holds exactly the panel's nodes.
	/// </summary>
	void SyncData(){
		SimulationData newData = nodeListPanel.GetData();
		SimulationData data = simulationSystem.GetData();
		data.Clear();

		newData.Foreach((SimulationNodeData nodeData)=>{
			data.Add(nodeData);
		});
	}

	override public void Open(){
		base.Open();
		MapInfoTool.instance.modeToggle = GameMode.Tutorial;
		// The tool calls this when it needs the tutorial JSON, so the node list is synced at that
		// moment rather than after each edit.
		MapInfoTool.instance.onGetFuncSimulationJsonData = ()=>{
			SyncData();
			return simulationSystem.GetJsonData();
		};
	}
	
	override public void Closed(){
		if( isOpened ){
			MapInfoTool.instance.modeToggle = GameMode.Normal;
			MapInfoTool.instance.onGetFuncSimulationJsonData = null;
		}
		base.Closed();
	}

	override public void Init( StageControl control ){
		base.Init(control);
	}

	override public void SubmitAll(){
	}

	override public void InitOptions(){

	}

	override public void RefreshOptions(){
		if( isOpened ){
			// Stopping first keeps the stage from running against data that the Read below
			// replaces.
			if( playToggle ){
				PlayTutorialAnimation(false);
			}
			if( previewToggle ){
				PlayPreviewTutorialAnimation(false);
			}

			simulationSystem.Read( MapInfoTool.instance.GetCurrentMapData() );
			InitScrollView( simulationSystem.GetData() );
		}
	}

	void OnPlayButtonClicked(GameObject go){
		PlayTutorialAnimation(!playToggle);
	}

	void OnPreviewButtonClicked(GameObject go){
		PlayPreviewTutorialAnimation(!previewToggle);
	}

	/// <summary>
	/// Clearing the panel and then syncing leaves the simulation with no nodes before the refresh
	/// reloads from the map.
	/// </summary>
	void OnNewMapButtonClicked(GameObject go){
		nodeListPanel.ClearData();
		SyncData();

		RefreshOptions();
		MapInfoTool.instance.SettingForTutorial();
	}

	void PlayTutorialAnimation( bool value ){
		playToggle = value;
		MapInfoTool.instance.PlayGame(value);
		// Player input is off while the simulation runs and comes back when it stops.
		_controls._stage.inputEnabled = !value;
		_controls._stage.isSimulation = value;

		if( value ){
			SyncData();
			// On finishing, the selected map is reloaded; the index callback advances the list's
			// highlight as each node plays.
			simulationSystem.Play( _controls._stage, ()=>{
				MapInfoTool.instance.LoadCurrentSelectedMapData();
			}, (int index)=>{
				nodeListPanel.Play(index);
			}, true, null, ()=>{
				Logger.LogWarning.Invoke("OnOnceComplete");
			});
		}else{
			simulationSystem.Stop(null);
			nodeListPanel.Stop();
		}
	}


	void PlayPreviewTutorialAnimation(bool value){
		previewToggle = value;
		if( value ){
			uiPreview.gameObject.SetActive(true);
			StartCoroutine(uiPreview.LoadData( MapInfoTool.instance.GetCurrentMapData(), ()=>{
			} ) );
		}else{
			// Stops every coroutine on this behaviour, including the preview load begun above.
			StopAllCoroutines();
			uiPreview.Stop();
			uiPreview.gameObject.SetActive(false);
			StageObject.NewStage(StageControl.instance._stage);

			StageObject.NewStage(StageControl.instance._stage);
		}
	}
}

}
