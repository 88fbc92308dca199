using UnityEngine;

public class ToolTipListItem : MonoBehaviour {

	public UISprite _sprite;
	public UILabel _desc;
	public UILabel _key;

	// Use this for initialization
	void Start () {
	
	}
	
	/// <summary>
	/// The sprite is resized to its source size after its name changes.
	/// </summary>
	public void SetToolTip( string spriteName, string desc, string key ){
		_sprite.spriteName = spriteName;
		_desc.text = desc;
		_key.text = key;

		_sprite.MakePixelPerfect();
	}

	// Update is called once per frame
	void Update () {
	
	}
}
