/*
 * Sets the GUIText's material color to labelColor once, on Awake.
 */
using UnityEngine;

[RequireComponent(typeof(GUIText))]
public class GUIText_Color : MonoBehaviour {
	public Color labelColor;
	
	void Awake() {
		GetComponent<GUIText>().material.color = labelColor;
	}
}
