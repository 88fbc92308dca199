/*
 * A burst effect for a special block. SetJewel gives the sprite the special-block look and keeps
 * the returned HyperJewelImage, which OnStop sets back to normal. PlayEffect hands effectPrefab to
 * the caller's callback and does nothing when there is no prefab.
 */
using UnityEngine;
using Momo;
using System;
using static Momo.ConstantValues;

namespace DorroRa.InGame {
    public class SpecialBlockBurstEffect : MomoEffect_UnityAnimation {
        public tk2dSprite image;
        public GameObject effectPrefab;
        HyperJewelImage jewelHyper;

        protected override void OnAwake() {
            base.OnAwake();
        }

        public virtual void SetJewel(Category category, HyperCategory hyperCategory) {
            if (image != null)
                jewelHyper = image.SetSpecialBlock(category, hyperCategory, true);
        }

        public void PlayEffect(Action<GameObject> onPlayEffect) {
            if (effectPrefab == null) {
                return;
            }

            if (onPlayEffect != null)
            {
                onPlayEffect(effectPrefab);
            }
        }

        protected override void OnStop() {
            base.OnStop();

            if(jewelHyper != null) {
                jewelHyper.SetNormal();
            }

        }
    }
}
