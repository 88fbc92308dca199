/*
 * Base class for map tool menu panels. Open and Closed switch the GameObject and isOpened
 * together, Init keeps the StageControl for subclasses, and the other virtual hooks do nothing
 * unless overridden.
 */
using UnityEngine;

namespace DorroRa.Tool
{
    public class UIMapToolMenuContents : MonoBehaviour
    {
        protected StageControl _controls;
        protected bool isOpened = false;

        private void Awake()
        {
            isOpened = false;
        }

        public virtual void Open()
        {
            gameObject.SetActive(true);
            isOpened = true;
        }

        public virtual void Closed()
        {
            gameObject.SetActive(false);
            isOpened = false;
        }

        public virtual void Init(StageControl control)
        {
            _controls = control;
        }

        public virtual void SubmitAll() { }
        public virtual void InitOptions() { }
        public virtual void RefreshOptions() { }
    }
}
