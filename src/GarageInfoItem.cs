/*
 * Fills one row of the garage info list with a localized name, a main icon and a variable number
 * of small icons. The small icons live as children of a grid and are pooled. The pool only grows,
 * by cloning an existing child when a row needs more icons than it has. Children beyond the needed
 * count are hidden, not destroyed. The outer grid is then flagged to lay itself out again.
 */
using Momo;
using DorroRa;
using UnityEngine;

public class GarageInfoItem : MonoBehaviour 
{
    [SerializeField]
    private UISprite spIcon = null;
    [SerializeField]
    private UILabel lbName = null;

    [SerializeField]
    private UIGrid uiGrid = null;

    [SerializeField]
    private UIGrid smallIconGrid = null;

    public void UpdateData(GarageInfoPopupController.InfoData _data)
    {
        lbName.text = Localization.Get(_data.stringKey);
        spIcon.spriteName = _data.iconName;
        spIcon.MakePixelPerfect();

        // Rows with no small icons hide the whole small-icon grid instead of leaving empty
        // children visible.
        if(_data.smallIcons == null || _data.smallIcons.Length == 0)
        {
            smallIconGrid.gameObject.SetActive(false);
        }
        else
        {
            smallIconGrid.gameObject.SetActive(true);

            var parent = smallIconGrid.transform;

            // If the row has 5 icons and the grid holds 3 children, 2 clones are made first. The
            // loop below then walks all 5 children.
            if(_data.smallIcons.Length > parent.childCount)
            {
                CreateSmallIconObject(_data.smallIcons.Length - parent.childCount);
            }

            for (int i = 0; i < parent.childCount; i++)
			{
				var obj = parent.GetChild(i).gameObject;

                // If the row has 2 icons and the grid holds 5 children, children 2 to 4 are hidden
                // but kept for later reuse.
                if(i < _data.smallIcons.Length)
                {
                    obj.SetActive(true);
                    obj.GetComponent<UISprite>().spriteName = _data.smallIcons[i];
                }
                else
                {
                    obj.SetActive(false);
                }
			}
        }

		// The small-icon grid's visibility or size may have changed, so the outer layout is asked
		// to reposition.
		uiGrid.repositionNow = true;
    }

    private void CreateSmallIconObject(int _needCount)
    {
        // The first child is the template for every clone, so the grid needs at least one child in
        // the scene.
        var origin = smallIconGrid.transform.GetChild(0);

        for(int i = 0;i < _needCount; i++)
        {
            Transform t = Instantiate(origin);
			t.parent = smallIconGrid.transform;
			t.localPosition = Vector3.zero;
			t.localScale = Vector3.one;
			t.localRotation = Quaternion.identity;
        }

        smallIconGrid.repositionNow = true;
    }

}
