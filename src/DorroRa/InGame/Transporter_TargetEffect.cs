/*
 * Shows the target effect by activating its game object and, when a jewel sprite is assigned,
 * switching that sprite to the named one.
 */
using UnityEngine;
using System;

namespace DorroRa.InGame
{
    public class Transporter_TargetEffect : MonoBehaviour
    {
        public tk2dBaseSprite jewelSprite;

        public void Play(string jewelSpriteName, Action onNext)
        {
            SetActive(true);

            // Without an assigned sprite, the effect still shows, just without changing the jewel
            // image.
            if (jewelSprite != null)
            {
                jewelSprite.SetSprite(jewelSpriteName);
            }

        }


        public void SetActive(bool value)
        {
            this.gameObject.SetActive(value);
        }

    }
}
