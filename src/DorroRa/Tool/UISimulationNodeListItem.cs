/*
 * One row of the simulation node list. It shows a node's index and type and hosts one info panel
 * per node type, found by GameObject name under InfoRoot. SetMapIndex binds the row to a node,
 * activates the panel whose name matches the type, and hands that panel the node's JSON. Panel
 * edits come back through a callback that stores the JSON and pushes the whole node to the parent
 * list at this row's index. The edit, add and remove buttons forward to the parent, and the first
 * row is locked as the start node.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorroRa.Tool {

public class UISimulationNodeListItem : UIOptimizeListItem
{
    private UISimulationNodeList uiParent;

    public GameObject Btn_Edit;
    public GameObject Btn_Add;
    public GameObject Btn_Remove;
    public UIPopupList popup_EditType;

    public GameObject SelectedUI;
    public GameObject SelectedUI_Playing;

    public GameObject InfoRoot;
    private string nodeType;
    public UILabel Label_index;
    public UILabel Label_type;


    private int _index;
    /// <summary>
    /// Negative values clamp to 0. The label is one-based, so index 0 shows "1", and every set
    /// re-applies the start-node lock.
    /// </summary>
    public int index
    {
        set
        {
            _index = Mathf.Max(value, 0);
            if (Label_index != null)
            {
                Label_index.text = (_index + 1).ToString();
            }

            CheckStartNode();
        }
        get
        {
            return _index;
        }
    }

    private InGame.SimulationNodeData data = new InGame.SimulationNodeData();
    private Dictionary<string, UISimulationNodeInfo> dicInfoList = new Dictionary<string, UISimulationNodeInfo>();

    /// <summary>
    /// Row 0 cannot be removed or change its type, which keeps the start node in place.
    /// </summary>
    private void CheckStartNode()
    {
        bool isStart = (index == 0);
        if (Btn_Remove != null) Btn_Remove.SetActive(!isStart);
        if (popup_EditType != null) popup_EditType.enabled = !isStart;
    }

    /// <summary>
    /// Panels are keyed by GameObject name, and that name must equal a SimulationNodeType name for
    /// SetInfo to find the panel. When names repeat, the first one found wins.
    /// </summary>
    private void CollectionInfoUIList()
    {
        var list = InfoRoot.GetComponentsInChildren<UISimulationNodeInfo>(true);


        dicInfoList.Clear();
        foreach (var comp in list)
        {
            if (dicInfoList.ContainsKey(comp.name) == false)
                dicInfoList.Add(comp.name, comp);
        }
    }

    /// <summary>
    /// key must parse as a SimulationNodeType name, or Enum.Parse throws. Every other panel is
    /// hidden; the matching panel, if there is one, is filled and is enabled only when enable is
    /// true.
    /// </summary>
    private void SetInfo(string key, string jsonData, bool enable = false)
    {
        data.type = (InGame.SimulationNodeType)System.Enum.Parse(typeof(InGame.SimulationNodeType), key);
        data.jsonData = jsonData;
        SetType(key);

        foreach (var item in dicInfoList)
        {
            item.Value.SetActive(item.Key == key);
        }

        if (dicInfoList.ContainsKey(key))
        {
            dicInfoList[key].SetInfo(uiParent, jsonData, (value) =>
            {
                data.jsonData = value;
                SyncData();
            });
            dicInfoList[key].SetEnabled(enable);
        }
    }

    private void SetInfo(InGame.SimulationNodeData _data)
    {
        SetInfo(_data.type.ToString(), _data.jsonData);
    }

    /// <summary>
    /// Setting onClick to null first drops any earlier handlers, so each button keeps only its own
    /// handler. The row then starts as an unselected None node.
    /// </summary>
    private void Awake()
    {
        if (Btn_Edit != null)
        {
            UIEventListener.Get(Btn_Edit).onClick = null;
            UIEventListener.Get(Btn_Edit).onClick += OnEditButtonClicked;
        }
        if (Btn_Add != null)
        {
            UIEventListener.Get(Btn_Add).onClick = null;
            UIEventListener.Get(Btn_Add).onClick += OnAddButtonClicked;
        }
        if (Btn_Remove != null)
        {
            UIEventListener.Get(Btn_Remove).onClick = null;
            UIEventListener.Get(Btn_Remove).onClick += OnDeleteButtonClicked;
        }

        CollectionInfoUIList();
        SetInfo(InGame.SimulationNodeType.None.ToString(), string.Empty);
        OnSelectedItem(false);
    }

    void OnEditButtonClicked(GameObject go)
    {
        Logger.Log(string.Format("{0}", "OnEditButtonClicked"));

        uiParent.SelectedItem(this);
    }

    void OnAddButtonClicked(GameObject go)
    {
        Logger.Log(string.Format("{0}", "OnAddButtonClicked"));

        uiParent.AddAfterData(index);
    }

    void OnDeleteButtonClicked(GameObject go)
    {
        Logger.Log(string.Format("{0}", "OnDeleteButtonClicked"));

        uiParent.DeleteData(index);
    }

    /// <summary>
    /// The row is deselected first, which disables its info panel, so a playing row shows the
    /// playing marker without an editable panel.
    /// </summary>
    public void PlayNode(bool play)
    {
        OnSelectedItem(false);

        if (SelectedUI_Playing != null)
            SelectedUI_Playing.SetActive(play);
    }

    /// <summary>
    /// Only the panel for the current type is enabled or disabled, and the playing marker is hidden
    /// in both cases.
    /// </summary>
    public void EnableInfoScript(bool enabled)
    {
        if (SelectedUI_Playing != null)
            SelectedUI_Playing.SetActive(false);
        if (dicInfoList.ContainsKey(nodeType))
            dicInfoList[nodeType].SetEnabled(enabled);
    }

    public override void OnSelectedItem(bool selected)
    {
        if (SelectedUI_Playing != null)
            SelectedUI_Playing.SetActive(false);
        if (SelectedUI != null)
            SelectedUI.SetActive(selected);

        EnableInfoScript(selected);
    }

    public void SetParent(UISimulationNodeList ui)
    {
        uiParent = ui;
    }

    public void SetMapIndex(int mapIndex, InGame.SimulationNodeData _data, bool selected)
    {
        index = mapIndex;
        SetInfo(_data);

        if (SelectedUI_Playing != null)
            SelectedUI_Playing.SetActive(false);
        OnSelectedItem(selected);
    }

    private void SetType(string type)
    {
        nodeType = type;
        if (Label_type != null)
        {
            Label_type.text = type;
        }
    }

    private void SyncData()
    {
        uiParent.SetData(index, data);
    }

    /// <summary>
    /// Passing empty JSON makes the newly shown panel create its own default data, which it may
    /// already report through the callback. The final SyncData ensures the parent receives the new
    /// type either way.
    /// </summary>
    public void OnChangeType(string selected)
    {
        Logger.Log("OnChangeType: " + selected);
        SetInfo(selected, string.Empty, true);

        SyncData();
    }
}
}
