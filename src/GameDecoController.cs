/*
 * Loads and shows the decoration set for a chapter zone under this object, and keeps one set at a
 * time. Asking for the zone already loaded replays its appear animation. Asking for another zone
 * destroys the current set and loads the new zone's prefab from Resources.
 */
using System;
using UnityEngine;

public class GameDecoController : MonoBehaviour
{
	private GameDeco _zoneDeco;

	private int _zoneId;

	private void OnDestroy()
	{
		// Destroys the loaded deco set along with the controller.
		if (this._zoneDeco)
		{
			UnityEngine.Object.Destroy(this._zoneDeco.gameObject);
		}
		this._zoneDeco = null;
	}

	public void ShowChapterBG(int zoneId)
	{
		Logger.Log.Invoke("ShowChapterBG zoneId = " + zoneId);
		// Negative zone ids are ignored, and the current deco stays as it is.
		if (zoneId < 0)
		{
			return;
		}
		// The same zone replays the existing set once one has been loaded; otherwise it is loaded below.
		if (this._zoneId == zoneId && this._zoneDeco)
		{
			this._zoneDeco.ShowAppearAni();
			return;
		}
		this._zoneId = zoneId;
		if (this._zoneDeco)
		{
			UnityEngine.Object.Destroy(this._zoneDeco.gameObject);
		}
		this._zoneDeco = null;
		string path = "Prefabs/InGame/GameDeco_Zone_" + zoneId;
		UnityEngine.Object prefab = Resources.Load(path);
		// Zones without their own prefab fall back to the zone 1 set, e.g. zone 7 with no
		// GameDeco_Zone_7 loads GameDeco_Zone_1.
		if (prefab == null)
		{
			prefab = Resources.Load("Prefabs/InGame/GameDeco_Zone_1");
		}
		GameObject deco = UnityEngine.Object.Instantiate(prefab) as GameObject;
		deco.transform.parent = base.gameObject.transform;
		deco.transform.localPosition = Vector3.zero;
		// The prefab must have a GameDeco component on its root; the next line uses it without a
		// check.
		this._zoneDeco = deco.GetComponent<GameDeco>();
		this._zoneDeco.ShowAppearAni();
	}

	public void HideDeco()
	{
		if (this._zoneDeco)
		{
			this._zoneDeco.HideDeco();
		}
	}
}
