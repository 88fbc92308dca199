/*
 * Bulk-assigns an atlas to every UISprite, and one depth to every UILabel, beneath this object,
 * inactive ones included.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIUpdateAtlas : MonoBehaviour
{
    public List<string> texturePaths = null;
    public int labelDepth = 100;


    public void SetAtlas(UIAtlas uiAtlas)
    {
        UISprite[] sprites = gameObject.GetComponentsInChildren<UISprite>(true);

        foreach (UISprite sprite in sprites)
        {
            sprite.atlas = uiAtlas;
        }
    }

    public void SetLabelDepth()
    {
        UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>(true);

        foreach (UILabel label in labels)
        {
            // Every label gets the same depth, 100 unless changed in the inspector.
            label.depth = this.labelDepth;
        }
    }

}
