using UnityEngine;

/// <summary>A tutorial balloon that shows a picture (Resources path + texture name) beside its text.</summary>
public class TutorialImageDialog : TutorialDialog
{
	[SerializeField] UITexture imageTexture;

	public void ActivateImageDialog(string path, string textureName)
	{
		var texture = Resources.Load<Texture>(path + textureName);
		if (texture == null)
			Logger.LogError("[TutorialImageDialog]no texture " + path + textureName);
		if (imageTexture != null)
			imageTexture.mainTexture = texture;
	}

	public override void Release()
	{
		if (imageTexture != null)
			imageTexture.mainTexture = null;
		base.Release();
	}
}
