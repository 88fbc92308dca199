/*
 * Shows a jewel's look on a clipped sprite and plays clips on a child Animation through
 * PlayAnimation.
 */
using UnityEngine;
using System;
using Momo;

namespace DorroRa.InGame {
public class JewelForMission : MonoBehaviour {
    [SerializeField]
    tk2dClippedSprite _sprite;


    public tk2dClippedSprite sprite {
        get { return _sprite; }
    }

    private Animation bodyAnimation;

    private PlayAnimation playAnimation;



        private void Awake()
    {
        // The true argument also searches inactive children. If no Animation is found,
        // playAnimation stays null and StopAndPlay does nothing.
        bodyAnimation = gameObject.GetComponentInChildren<Animation>(true);

        if(bodyAnimation !=null)
        {
            playAnimation = new PlayAnimation(bodyAnimation);
        }
    }

	public void EquipJewel(Equipment equipment, Category category = Category.None) {
		// Unhides the sprite first, so equipping also re-shows a sprite that Hide(true) had
		// hidden.
		Hide(false);

        if (_sprite != null) {
            _sprite.SetSpriteFromJewel(equipment, category);
            _sprite.SortingOrder = ConstantValues.SpriteSortingOrder.Block.Effect;
        }
	}

	public void Hide(bool hide) {
		if (_sprite != null)
			_sprite.gameObject.SetActive(!hide);
	}


    public void StopAndPlay(string clip, Action onNext)
    {
        if(playAnimation != null)
        {
            playAnimation.StopAndPlay(clip, onNext, 0.0f, false);
        }
    }
}
}
