/*
 * Hides the three lights on Start, then when Play is called turns them on one at a time, A, B,
 * then C, half a second apart.
 */
using UnityEngine;
using System.Collections;

public class BreakBoss : MonoBehaviour
{
	public GameObject	_image;
	public GameObject	_lightA;
	public GameObject	_lightB;
	public GameObject	_lightC;
	
	void OnDestroy()
	{
		_image = null;
		_lightA = null;
		_lightB = null;
		_lightC = null;
	}
	
	public void Start ()
	{
		_lightA.SetActive(false);
		_lightB.SetActive(false);
		_lightC.SetActive(false);
	}
	
	public void Play()
	{
		StartCoroutine (_animation ());
	}

	IEnumerator _animation()
	{
		// Each light waits its own 0.5 seconds, so C appears 1.5 seconds after Play.
		yield return new WaitForSeconds(0.5f);
		_lightA.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		_lightB.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		_lightC.SetActive(true);
	}
}
