/// <summary>
/// Trail effect with a block image. SetImage picks a target sprite numbered by category plus one,
/// play shows the image and starts the twinkle effect looping, and stop hides the image and stops
/// the twinkle.
/// </summary>
public class MomoEffect_FlyingObject : MomoEffect_Trail
{
	public tk2dSprite image;

	public MomoEffectBase twinkleFx;

	public void SetImage(Category category)
	{
		if (image != null)
		{
			image.gameObject.SetActive(true);
			image.SetSprite(string.Format("block_target_{0}", (int)(category + 1)));
		}
	}

	protected override void OnPlay()
	{
		base.OnPlay();
		if (image != null)
		{
			image.gameObject.SetActive(true);
		}
		if (twinkleFx != null)
		{
			twinkleFx.SetEmission(true);
			twinkleFx.Play(-1f, null);
		}
	}

	public override void Stop()
	{
		base.Stop();
		if (image != null)
		{
			image.gameObject.SetActive(false);
		}
		if (twinkleFx != null)
		{
			twinkleFx.SetEmission(false);
			twinkleFx.Stop();
		}
	}
}
