/*
 * Shows one chosen board hold for a swap node. It keeps the hold, places a numbered selection
 * marker on it in the scene, and fills a sprite and a coordinate label. Set removes the marker
 * from the previous hold before taking the new one, so only the current hold carries this slot's
 * marker.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

namespace DorroRa.Tool
{
    public class UISwapBlockSlot : MonoBehaviour
    {
        public UISprite BlockImage;
        public UILabel BlockID;
        public GameObject BlockRoot;

        public BaseHold basehold;

        public int index;

        /// <summary>
        /// This buffer is reused to build sprite names and is cleared before each use.
        /// </summary>
        StringBuilder tempImageName = new StringBuilder();

        public string ToStringInfo()
        {
            if (basehold != null)
            {
                return $"[{basehold.posX},{basehold.posY}]";
            }

            return string.Empty;
        }

        void ShowBaseHoldSelectionMarker(BaseHold target)
        {
            if(target != null)
            {
                // The marker is placed on the hold and numbered with this slot's index, which the
                // swap panel sets to 1 or 2.
                var go = target.GetObject("BaseHoldSelectionMarkInTool");
                if (go != null)
                {
                    go.transform.position = target.transform.position;
                    var comp = go.GetComponent<BaseHoldSelectionMarkInTool>();
                    if (comp != null)
                    {
                        comp.SetIndex(index);
                    }
                }
            }

        }

        void HideBaseHoldSelectionMarker(BaseHold target)
        {
            if(target != null)
            {
                target.RemoveObject("BaseHoldSelectionMarkInTool");
            }
        }



        /// <summary>
        /// A hold that is not a map cell is stored as null and gets no marker. The block root and
        /// label still show it, because they use the argument as passed.
        /// </summary>
        public void Set(BaseHold block)
        {
            HideBaseHoldSelectionMarker(basehold);

            basehold = block;
            
            if(basehold != null)
            {
                basehold = basehold.isMap == false ? null : basehold;
            }

            ShowBaseHoldSelectionMarker(basehold);

            BlockRoot.SetActive(block != null);
            SetBlock(BlockImage, BlockID, block);
        }

        /// <summary>
        /// The sprite stays hidden unless the hold is a map cell with a jewel and no equipment. In
        /// that case it shows missionIcon_BlockClear_ with the category value plus one, so category
        /// value 0 gives missionIcon_BlockClear_1. A null hold leaves both the sprite and the label
        /// unchanged.
        /// </summary>
        void SetBlock(UISprite sprite, UILabel label, BaseHold bh)
        {
            if (bh != null)
            {

                if (sprite != null)
                {
                    tempImageName.Remove(0, tempImageName.Length);
                    sprite.gameObject.SetActive(false);

                    if (bh.isMap && bh.HasJewel())
                    {
                        var jewel = bh.jewel;
                        if(jewel.equipment != Equipment.None)
                        {

                        }
                        else
                        {
                            sprite.gameObject.SetActive(true);
                            tempImageName.AppendFormat("missionIcon_BlockClear_{0}", (int)bh.category + 1);
                            sprite.SetSprite(tempImageName.ToString());
                        }
                    }
                }

                if (label != null)
                {
                    label.text = $"[{bh.posX},{bh.posY}]";
                }
            }
        }

    }
}
