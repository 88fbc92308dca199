/*
 * Makes the parent UIGrid re-lay out its children whenever this object is enabled or disabled, so
 * the grid closes or opens the space this object takes. The grid is found among the parents on
 * first use when not assigned.
 */
using UnityEngine;
using DorroRa.Snapshots;
using System.Diagnostics;
using System.Security.Cryptography;
using Debug = UnityEngine.Debug;

namespace DorroRa.UI
{
	public class UISortingButton : MonoBehaviour {

        public UIGrid Grid;

		void OnReposition()
         {
             // Only searched while unassigned, so after the first hit the found grid is reused.
             if (Grid == null) Grid = gameObject.GetComponentInParent<UIGrid>();
             if (Grid != null) Grid.Reposition();
         }

		void OnEnable()
         {
            OnReposition();
         }
		void OnDisable()
         {
            OnReposition();
         }

	}
}
