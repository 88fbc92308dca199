/*
 * Each of four parameterless methods logs and then plays the sound key in its matching field, so
 * one animation clip can fire up to four different sounds by method name. Every key starts empty
 * and is set per instance.
 */
using UnityEngine;

using static Momo.ConstantValues;

public class AnimationSoundEvent : MonoBehaviour
{
	public string SoundKey1 = string.Empty;
	public string SoundKey2 = string.Empty;
	public string SoundKey3 = string.Empty;
	public string SoundKey4 = string.Empty;
	
	
	public void OnSound1()
	{
		Logger.Log("[AnimationSoundEvent]OnSound1 - " + SoundKey1);
		AudioController.Play(SoundKey1);
	}
	public void OnSound2()
	{
		Logger.Log("[AnimationSoundEvent]OnSound2 - " + SoundKey2);
		AudioController.Play(SoundKey2);
	}
	public void OnSound3()
	{
		Logger.Log("[AnimationSoundEvent]OnSound3 - " + SoundKey3);
		AudioController.Play(SoundKey3);
	}
	public void OnSound4()
	{
		Logger.Log("[AnimationSoundEvent]OnSound4 - " + SoundKey4);
		AudioController.Play(SoundKey4);
	}
}
