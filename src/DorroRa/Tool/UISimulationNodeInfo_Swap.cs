/*
 * Edits a swap simulation node, whose data holds two board coordinates, a stop delay and reserved
 * block colors. SetInfo builds that data from JSON or from defaults. While the component is
 * enabled, Update turns each left mouse release over a board hold into a pick, alternating between
 * the first and second slot. Every change goes through SyncData, which reports the JSON to the
 * parent callback, refreshes the coordinate label and pushes the reserved colors to the shared
 * container.
 */
using UnityEngine;

namespace DorroRa.Tool {
public class UISimulationNodeInfo_Swap : UISimulationNodeInfo
{
    public UISwapBlockSlot FirstSlot;
    public UISwapBlockSlot SecondSlot;
    public UILabel Label_SlotInfo;

    private Stage stage;
    private InGame.SimulationNode_Swap.Data data;
    /// <summary>
    /// Alternates between 0 and 1: 0 means the next click fills the first slot, 1 means it fills
    /// the second.
    /// </summary>
    private int selectedcount = 0;
    private BaseHold hold;
    private UIReservedBlockSlot slot;
    
    /// <summary>
    /// This also caches the stage from the MapInfoTool singleton, and Raycast uses that cached
    /// stage.
    /// </summary>
    private BaseHold GetBaseHold(int x, int y)
    {
        stage = MapInfoTool.instance._controls._stage;

        return stage.GetBaseHold(x, y);
    }

    private void UpdateReservedBlockInfo()
    {
        if (uiParent != null && enabled)
        {
            uiParent.reservedSlotContainer.SetData(data.reserveBlockColorDatas);
        }
    }

    
    /// <summary>
    /// Coordinates are shown only for holds that exist and are map cells; a missing one is drawn as
    /// a red dash in color markup. For example, a valid first hold at 2,3 and no second hold gives
    /// [2,3][-,-].
    /// </summary>
    private void SetSlotInfo()
    {
        Label_SlotInfo.text = string.Empty;

        if (data == null)
            return;

        var basehold1 = GetBaseHold(data.FX, data.FY);
        var basehold2 = GetBaseHold(data.SX, data.SY);

        if (basehold1 != null && basehold1.isMap == false)
            basehold1 = null;
        if (basehold2 != null && basehold2.isMap == false)
            basehold2 = null;
        
        if (data != null)
        {
            Label_SlotInfo.text = 
                string.Format("[{0},{1}][{2},{3}]",
                    basehold1 != null ? $"{data.FX}" : $"[ff0000ff]-[-]",
                    basehold1 != null ? $"{data.FY}" : $"[ff0000ff]-[-]",
                    basehold2 != null ? $"{data.SX}" : $"[ff0000ff]-[-]",
                    basehold2 != null ? $"{data.SY}" : $"[ff0000ff]-[-]");
        }

        if (Label_SlotInfo.text.IsNullOrEmpty())
        {
            Label_SlotInfo.text = $"select block";
        }
    }


    public override void SetInfo(UISimulationNodeList parent, string jsonData, System.Action<string> onChangedCallBack)
    {
        base.SetInfo(parent, jsonData, onChangedCallBack);

        // No JSON means a new node. It defaults to a one second delay and syncs at once, so the
        // parent stores the initial JSON.
        if (jsonData.IsNullOrEmpty())
        {
            DurationString = "1";
            data = new InGame.SimulationNode_Swap.Data();
            Set(null, null);
            uiParent.reservedSlotContainer.SetData(data.reserveBlockColorDatas);
            data.stopDelay = 1f;
            SyncData(data.ToJson());
            return;
        }

        data = JsonUtility.FromJson<InGame.SimulationNode_Swap.Data>(jsonData);
        DurationString = data.stopDelay.ToString();
        Set(GetBaseHold(data.FX, data.FY), GetBaseHold(data.SX, data.SY));
        uiParent.reservedSlotContainer.SetData(data.reserveBlockColorDatas);
        SetSlotInfo();
    }

    /// <summary>
    /// In play mode the input is reset to the stored delay instead of being applied.
    /// </summary>
    public override void OnSubmitDuration()
    {
        //플레이 상태에 수정한 값은 적용 하지 않는다.
        if (MapInfoTool.instance.playToggle)
        {
            DurationString = data.stopDelay.ToString();
            return;
        }

        // Negative entries are clamped to 0, and text that is not a number makes Convert.ToSingle
        // throw.
        data.stopDelay = Mathf.Max(System.Convert.ToSingle(input_duration.value), 0f);
        SyncData(data.ToJson());
    }

    public void Set(BaseHold first, BaseHold second)
    {
        if (FirstSlot != null)
        {
            FirstSlot.index = 1;
            FirstSlot.Set(first);
        }

        if (SecondSlot != null)
        {
            SecondSlot.index = 2;
            SecondSlot.Set(second);
        }
    }

    /// <summary>
    /// Enabling resets the click alternation and rebinds the shared reserved slot container to this
    /// node, so edits in the container write into this node's data.
    /// </summary>
    public override void SetEnabled(bool enable)
    {
        base.SetEnabled(enable);

        if (this.enabled)
        {
            selectedcount = 0;


            if (data != null)
            {
                Set(GetBaseHold(data.FX, data.FY), GetBaseHold(data.SX, data.SY));
                uiParent.reservedSlotContainer.SetSlotAction((reservedList) =>
                {
                    if (data != null && reservedList != null)
                    {
                        data.SetReserveBlockData(reservedList);
                        this.SyncData(data.ToJson());
                    }
                });

                uiParent.reservedSlotContainer.SetData(data.reserveBlockColorDatas);
            }
        }
        else
        {
            // Disabling clears both slots, which also removes their selection markers from the
            // board.
            Set(null, null);
        }
    }

    private void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            hold = SelectedBaseHold(Input.mousePosition);
            if (hold != null && hold.isMap)
            {
                // Picking a hold already shown in the other slot clears that slot and zeroes its
                // coordinates, so both slots never hold the same hold.
                if (selectedcount == 0)
                {
                    if (SecondSlot.basehold == hold)
                    {
                        SecondSlot.Set(null);
                        data.SX = 0;
                        data.SY = 0;
                    }
                    FirstSlot.Set(hold);
                    data.FX = hold.posX;
                    data.FY = hold.posY;
                    this.SyncData(data.ToJson());
                    selectedcount++;
                }
                else
                {
                    if (FirstSlot.basehold == hold)
                    {
                        FirstSlot.Set(null);
                        data.FX = 0;
                        data.FY = 0;
                    }
                    SecondSlot.Set(hold);
                    data.SX = hold.posX;
                    data.SY = hold.posY;
                    this.SyncData(data.ToJson());
                    selectedcount = 0;
                }
            }
        }
    }

    protected override void SyncData(string jsonData)
    {
        base.SyncData(jsonData);
        SetSlotInfo();
        UpdateReservedBlockInfo();
    }

    /// <summary>
    /// A zero-direction 2D raycast at the screen point, converted through the base hold camera,
    /// finds whatever collider lies under the cursor.
    /// </summary>
    private GameObject Raycast(Vector3 pos)
    {
        var hit = Physics2D.Raycast(stage.BaseHoldCamera.ScreenToWorldPoint(pos), Vector2.zero);

        if (hit.collider != null)
        {
            return hit.collider.gameObject;
        }

        return null;
    }

    private BaseHold SelectedBaseHold(Vector3 pos)
    {
        BaseHold temp = null;

        var go = Raycast(pos);

        if (go != null)
        {
            temp = go.GetComponent<BaseHold>();
        }

        return temp;
    }
}
}
