/*
 * Shows a scrolling list of info rows built from the InfoData entries set in the inspector. The
 * wrap content helper reuses row objects and calls OnRenderWrapContentItem with the data index
 * each row should show. The helper is created in _Start, so Bind only works after _Start has run.
 */
using System;
using UnityEngine;

public class GarageInfoPopupController : PopupController 
{
    [Serializable]
    public class InfoData
    {
        public string stringKey;

        public string iconName;
        public string[] smallIcons;
    }

    [SerializeField]
    private MPUIButton closeButton = null;
    [SerializeField]
    private UIWrapContent wrapContent = null;
    [SerializeField]
    private UIScrollView scrollView = null;


    [Header("리스트에 표시할 블록 정보")]
    [SerializeField]
    private InfoData[] datas;

    private UIWrapContentHelper wrapContentHelper;

    public override void _Start()
    {
        base._Start();
        closeButton.Initialized(OnClosePopup);
        
        // The guard keeps a repeated _Start from creating a second helper.
        if(wrapContentHelper == null)
        {
            wrapContentHelper = UIWrapContentHelper.Create(wrapContent);
            wrapContentHelper.OnRenderEvent = OnRenderWrapContentItem;
        }
    }

    public void Bind()
    {
        scrollView.DisableSpring();
        // The list is sized to the inspector array and starts at index 0.
        wrapContentHelper.BeforeShowTween(datas.Length, false, 0);
    }

    private void OnRenderWrapContentItem(GameObject go, int index)
    {
        var item = go.GetComponent<GarageInfoItem>();
        
        if(item != null)
        {
            // Renaming the reused object to its current index keeps its name in step with the data
            // it shows.
            go.name = index.ToString();
            item.UpdateData(datas[index]);
        }
    }

}
