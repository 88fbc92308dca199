/*
 * Owns the ordered list of simulation nodes edited in the map tool and mirrors it in a recycling
 * scroll view. InitScrollView copies the given data, ensures there is a starting wait node, and
 * binds each visible row to its node by index. Rows report back through AddAfterData, DeleteData
 * and SetData, which change the list and refresh the view. Play and Stop highlight the running
 * node and scroll to it, while selection changes and list edits are blocked in play mode.
 */
using UnityEngine;

namespace DorroRa.Tool {
public class UISimulationNodeList : MonoBehaviour
{
    public UIOptimizeScrollView nodeListScrollView;
    public UIReservedBlockSlotContainer reservedSlotContainer;

    /// <summary>
    /// This is the working list; GetData returns this same instance.
    /// </summary>
    private InGame.SimulationData simulationData = new InGame.SimulationData();
    private int selectedIndex = 0;
    private UISimulationNodeListItem selectedItem = null;

    private void Awake()
    {
        if (nodeListScrollView == null)
        {
            nodeListScrollView = gameObject.GetComponentInChildren<UIOptimizeScrollView>(true);
        }
    }

    /// <summary>
    /// The start node is a one second wait, added when the list would otherwise be empty.
    /// </summary>
    private void CreateActionStart()
    {
        var data = new InGame.SimulationNode_Wait.Data();
        data.Duration = 1f;

        simulationData.Add(InGame.SimulationNodeType.Wait, data.ToJson());
    }

    public void InitScrollView(InGame.SimulationData data)
    {
        reservedSlotContainer.Init();
        selectedIndex = 0;
        ClearData();
        if(data != null)
            data.Foreach((nodeData) => simulationData.Add(nodeData));

        // Empty or null input ends up with only the start node.
        if (simulationData.Count <= 0)
        {
            simulationData.Clear();
            CreateActionStart();
        }

        // The row at selectedIndex gets the selected state and becomes selectedItem, so the first
        // row is selected after init.
        nodeListScrollView.Init(simulationData.Count, (item, index) =>
        {
            if (index >= 0 && index < simulationData.Count)
            {
                var node = item as UISimulationNodeListItem;

                bool curSelected = index == selectedIndex;

                node.SetParent(this);//선택시 갱신이 되려면 이게 최초에 설정되어야 한다.
                node.SetMapIndex(index, simulationData.nodes[index], curSelected);

                if (curSelected)
                    selectedItem = node;
            }
        });
    }

    public void Play(int itemIndex)
    {
        if (selectedItem != null)
            selectedItem.PlayNode(false);

        selectedItem = (nodeListScrollView.GetItem(itemIndex)) as UISimulationNodeListItem;

        if (selectedItem != null)
            selectedItem.PlayNode(true);

        // The scroll fraction is the index over the last index: item 3 of 5 nodes gives 3/4 =
        // 0.75. For item 0 the fraction is 0 without dividing, which also covers a single node.
        UpdateScrollView(itemIndex == 0 ? 0 : itemIndex / ((float)simulationData.Count - 1));
    }

    public void Stop()
    {
        nodeListScrollView.mList.ForEach(item => (item as UISimulationNodeListItem).EnableInfoScript(false));
        selectedItem = null;

        SelectedItem(0);
    }

    public void SelectedItem(int itemIndex)
    {
        SelectedItem((nodeListScrollView.GetItem(itemIndex)) as UISimulationNodeListItem);
        UpdateScrollView(itemIndex == 0 ? 0 : itemIndex / ((float)simulationData.Count - 1));
    }

    /// <summary>
    /// Selecting the current item again does nothing. In play mode the previous item is only
    /// unhighlighted and stays the stored selection.
    /// </summary>
    public void SelectedItem(UISimulationNodeListItem item)
    {
        if (selectedItem == item)
            return;

        if (selectedItem != null)
            selectedItem.OnSelectedItem(false);

        if (MapInfoTool.instance.playToggle == false)
        {
            selectedItem = item;
            if (item != null) item.OnSelectedItem(true);
        }
    }

    public void UpdateList(InGame.SimulationData data)
    {
        simulationData = data;
        nodeListScrollView.UpdateItem(simulationData.Count);
        UpdateScrollView();
    }

    void UpdateScrollView(float t = 1)
    {
        if (nodeListScrollView.verticalScrollBar.alpha > 0f)
        {
            // The bar is first moved to the opposite end without notification, then to t with
            // notification, so the notified call always sees a change of value.
            nodeListScrollView.verticalScrollBar.Set(t > 0f ? 0 : 1, false);
            nodeListScrollView.verticalScrollBar.Set(t, true);
        }
        else
        {
            nodeListScrollView.ResetPosition();
        }
    }

    public void AddAfterData(int index)
    {
        if (MapInfoTool.instance.playToggle == false)
        {
            simulationData.AddAfter(index);
            UpdateList(simulationData);
            SelectedItem(index + 1);
        }
    }

    /// <summary>
    /// The previous row is selected before removal, so the selection does not stay on the deleted
    /// node.
    /// </summary>
    public void DeleteData(int index)
    {
        if (MapInfoTool.instance.playToggle == false)
        {
            SelectedItem(index - 1);
            simulationData.RemoveAt(index);
            UpdateList(simulationData);
        }
    }

    public void SetData(int index, InGame.SimulationNodeData data)
    {
        simulationData.SetData(index, data);
    }

    public void ClearData()
    {
        simulationData.Clear();
    }

    public InGame.SimulationData GetData()
    {
        return simulationData;
    }
}
}
