using UnityEngine;

/// <summary>
/// A row of the map editor's background list: the background prefab's file name, shown on it; a tap on
/// the row chooses that background.
/// </summary>
public class BackgroundListItem : MonoBehaviour
{
	[SerializeField] UILabel nameLabel;
	string _fileName;

	public string fileName
	{
		get { return _fileName; }
		set
		{
			_fileName = value;
			if (nameLabel != null)
				nameLabel.text = value;
		}
	}

	// NGUI click message.
	void OnClick()
	{
		if (MapInfoTool.instance != null)
			MapInfoTool.instance.SelectBackground(_fileName);
	}
}
