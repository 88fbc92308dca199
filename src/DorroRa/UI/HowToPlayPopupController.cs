/*
 * Shows a paged set of tip images with an "n / total" counter. A reactive tip index drives both
 * the label and the texture, and each change loads the image named at that index from the tip
 * texture folder in Resources. The previous and next buttons move the index within the list
 * without wrapping, and Bind resets it to the first tip.
 */
using System.Collections.Generic;
using System;
using Momo;
using static Momo.ConstantValues;
using UnityEngine;
using UniRx;

namespace DorroRa.UI
{
    public class HowToPlayPopupController : PopupController
    {

        [SerializeField]	UITexture				tipTexture;
        [SerializeField]	UILabel					tipNumText;

        [SerializeField] List<string>               imgResourceNames = new List<string>();

        private ReactiveProperty<int>               currentTip = new ReactiveProperty<int>(0);
        public int CurrentTipNo { get { return currentTip.Value; } set { currentTip.Value = value; } }

        public int TotalTipCount { get { return imgResourceNames.Count; } }



        protected override void Start()
        {
            base.Start();

            // Subscribe fires at once with the current value, so the first tip appears as soon as
            // Start runs; for example, index 2 of 5 names shows "3 / 5" and loads the third name.
            currentTip.Subscribe(idx =>
            {
                tipNumText.text = $"{idx + 1} / {imgResourceNames.Count}";

                tipTexture.mainTexture = Resources.Load<Texture>(Path.TextureLoadingTipFolderPath + imgResourceNames[idx]);
                tipTexture.MakePixelPerfect();
            }).AddTo(this);

        }
        private void OnDestroy()
        {
            // Dropping this reference lets UnloadUnusedAssets release the tip textures that
            // Resources.Load brought in.
            tipTexture = null;

            Resources.UnloadUnusedAssets();
            GC.Collect();
        }

        public void OnPrevButton()
        {
            if (CurrentTipNo > 0)
                CurrentTipNo -= 1;
        }
        public void OnNextButton()
        {
            // With 3 tips the index stops at 2, and OnPrevButton stops it at 0.
            if (CurrentTipNo < TotalTipCount - 1)
                CurrentTipNo += 1;
        }
        public void Bind()
        {
            // Force-notify re-runs the subscription even when the index is already 0, so the label
            // and texture refresh on every Bind.
            currentTip.SetValueAndForceNotify(0);
        }



    }
}
