/*
 * Panel entry for one star of a constellation map. UpdateLobbyMapInfo binds the star, syncs the
 * select toggle and shows its shape sprite at triple scale. It also caches the node, previous and
 * next IDs in fields and inputs. Edits are range-checked to 0..15. The stage position goes to the
 * star at once, while previous and next wait in the cache until Set writes all three into the
 * star's data.
 */
using UnityEngine;

public class LobbyMapInfo_Constellation : MonoBehaviour {
	[SerializeField]
	    private UIToggle _tgStar;

	[SerializeField]
	private UISprite _spStar;

	[SerializeField]
	private UIInput _ipStagePos;

	[SerializeField]
	private UIInput _ipPrev;

	[SerializeField]
	private UIInput inputNextID;

	/// <summary>
	/// A handler updates these cached values only when its input passes the range check.
	/// </summary>
	private int stagePos;
	private int previous;
	private int next;

	private LargerStarObject starObject;
	/// <summary>
	/// Writes the last accepted node values back to the star; fields never accepted since the panel
	/// opened keep the star's own values.
	/// </summary>
	public void Set()
	{
        if (null == starObject) {
            return ;
        }

        starObject.StarData.NodeID = stagePos;
        starObject.StarData.PreviousNodeID = previous;
        starObject.StarData.NextNodeID = next;
	}

	/// <summary>
	/// Fills the inputs and the cached stagePos, previous and next from the star, so Set before
	/// any edit writes the star's own values.
	/// </summary>
	public void UpdateLobbyMapInfo(LargerStarObject starObject)
    {
        if (Singleton<ConstellationMapController>.Instance.IsSelectObject(starObject)) {
            _tgStar.Set(true, false);
		}
        else {
            _tgStar.Set(false, false);
		}

		this.starObject = starObject;

        StarInfoData data = this.starObject.StarData;

		stagePos = data.NodeID;
		previous = data.PreviousNodeID;
		next = data.NextNodeID;

        _spStar.spriteName = Momo.SpriteNames.Lobby.GetStarShape(data.Shape);
        // MakePixelPerfect sizes the sprite to its source pixels, and the 3x scale then enlarges
        // that size.
        _spStar.MakePixelPerfect();
		_spStar.transform.localScale = new Vector3(3,3,1);

		_spStar.GetComponent<UIButton>().normalSprite = Momo.SpriteNames.Lobby.GetStarShape(data.Shape);

		_ipStagePos.value = data.NodeID.ToString();
		_ipPrev.value = data.PreviousNodeID.ToString();
		inputNextID.value = data.NextNodeID.ToString();
	}
	public void OnSelectToggle()
	{
		if (_tgStar != null)
		{
            if (_tgStar.value)
                Singleton<ConstellationMapController>.Instance.SelectObject(starObject);
			else
                Singleton<ConstellationMapController>.Instance.UnSelectObject(starObject);
		}
	}
	public void OnChangeStagePos()
	{
		int num = 0;
		if (_ipStagePos.value != string.Empty)
			num = System.Convert.ToInt32(_ipStagePos.value);

		// Out-of-range input clears the field and keeps the cached value; an empty field counts as
		// 0 and is accepted.
		if(num<0 || num > 15)
		{
			_ipStagePos.value = string.Empty;
			return;

		}
		stagePos = num;
		starObject.SetStagePos(stagePos);
	}
	public void OnChangePrev()
	{
		int num = 0;
		if (_ipPrev.value != string.Empty)
			num = System.Convert.ToInt32(_ipPrev.value);

		if(num<0 || num > 15)
		{
			_ipPrev.value = string.Empty;
			return;

		}
		previous = num;
	}
	public void OnChangeNext()
	{
		int num = 0;
		if (inputNextID.value != string.Empty)
			num = System.Convert.ToInt32(inputNextID.value);

		if(num<0 || num > 15)
		{
			inputNextID.value = string.Empty;
			return;

		}
		next = num;
	}
}
