/*
 * Treats a mission item's own active flag as its "in use" state; the base SetMission only shows
 * the item and ignores its arguments.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DorroRa.UI
{
    public class UIMissionItem : MonoBehaviour
    {
        public bool IsUsing()
        {
            // activeSelf ignores parent objects, so an item under an inactive parent still reports
            // being in use.
            return gameObject.activeSelf;
        }
        public void SetActive( bool active )
        {
            gameObject.SetActive( active );
        }
        public virtual void SetMission( string iconName, int count )
        {
            SetActive( true );
        }
    }
}
