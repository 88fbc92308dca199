/*
 * Mirrors the sprite's color into a public field on enable, then writes the field back in
 * LateUpdate whenever they differ, so animating the field recolors the sprite, in edit mode too.
 */
using UnityEngine;


[ExecuteInEditMode]
[RequireComponent(typeof(tk2dBaseSprite))]
public class tk2dSpriteAnimationAdapter : MonoBehaviour {


    private tk2dBaseSprite _targetSprite;
    public Color Color;

    void Awake () 
    {
	    _targetSprite = GetComponent<tk2dBaseSprite>();
    }

	private void OnEnable()
	{
		Color = _targetSprite.color;   
	}

	void LateUpdate ()
    {
        if (_targetSprite.color != Color)
        {
            _targetSprite.color = Color;
        }
	}

    private void Start() {

    }

    private void Update() {

    }
}
