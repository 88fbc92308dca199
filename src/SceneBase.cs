/*
 * Unity component base that keeps an inspector-serialized scene ID and name behind public
 * properties, with virtual Update, Initialize and pause hooks for subclasses to override.
 */
using UnityEngine;

/// <summary>
/// Scene base.
/// </summary>
public class SceneBase : MonoBehaviour {

	[SerializeField]
	private int _sceneID;

	[SerializeField]
	private string _sceneName;

	public int sceneID {
		get { return _sceneID; }
		set { _sceneID = value; }
	}

	public string sceneName {
		get {  return _sceneName; }
		set {  _sceneName = value; }
	}

	protected virtual void Update() {}
	
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	protected virtual bool Initialize(){
		
		// Overwrites any inspector-assigned ID and name; the base version then returns false.
		_sceneID = 0;
		_sceneName = string.Empty;
		
		return false;
	}

	protected void ReleaseScene() { }
	protected void SetScene() { }
	protected virtual void OnApplicationPause(bool status) { }
}
