/*
 * Base panel for one simulation node's settings, holding a duration input, the owning node list
 * and a string callback. SetInfo stores the parent and callback and hides the parent's reserved
 * slots; SyncData passes JSON to the callback only when one is set. Subclasses extend behaviour
 * through the virtual methods.
 */
using UnityEngine;  

namespace DorroRa.Tool {
    public class UISimulationNodeInfo : MonoBehaviour {
        protected UISimulationNodeList uiParent = null;

        System.Action<string> onChangedData = null;

        [SerializeField] protected UIInput input_duration = null;

        /// <summary>
        /// A null value writes "1" into the input; the getter returns the input's raw text.
        /// </summary>
        public string DurationString { get { return input_duration.value; } set { if(value == null) { input_duration.value = "1"; } else { input_duration.value = value + ""; } } }

        public virtual void OnSubmitDuration() {
        }

        public void SetActive(bool active) {
            gameObject.SetActive(active);
        }

        public virtual void SetInfo(UISimulationNodeList parent, string jsonData, System.Action<string> onChangedCallBack) {
            uiParent         = parent;
            onChangedData    = onChangedCallBack;

            if(uiParent != null) {
                uiParent.reservedSlotContainer.ShowReservedSlot(false);
            }
        }

        protected virtual void SyncData(string jsonData) {
            if(onChangedData != null) {
                onChangedData(jsonData);
            }
        }

        /// <summary>
        /// Both enabling and disabling hide the parent's reserved slots.
        /// </summary>
        public virtual void SetEnabled(bool enable) {
            this.enabled = enable;
            if(uiParent != null) {
                uiParent.reservedSlotContainer.ShowReservedSlot(false);
            }
        }
    }
}
