/*
 * Edits a wait node, whose data holds a single Duration. The data is loaded from JSON, or created
 * with a one second default that is submitted at once so the parent receives it. Submitted values
 * are clamped at 0 and ignored in play mode.
 */
using UnityEngine;

namespace DorroRa.Tool {
public class UISimulationNodeInfo_Wait : UISimulationNodeInfo
{
    private InGame.SimulationNode_Wait.Data data;

    public override void SetInfo(UISimulationNodeList parent, string jsonData, System.Action<string> onChangedCallBack)
    {
        base.SetInfo(parent, jsonData, onChangedCallBack);

        if (jsonData.IsNullOrEmpty())
        {
            DurationString = "1";
            data = new InGame.SimulationNode_Wait.Data();
            OnSubmitDuration();
            return;
        }

        data = JsonUtility.FromJson<InGame.SimulationNode_Wait.Data>(jsonData);
        DurationString = data.Duration.ToString();
    }

    public override void OnSubmitDuration()
    {
        //플레이 상태에 수정한 값은 적용 하지 않는다.
        if (MapInfoTool.instance.playToggle)
        {
            DurationString = data.Duration.ToString();
            return;
        }

        data.Duration = Mathf.Max(System.Convert.ToSingle(input_duration.value), 0f);
        SyncData(data.ToJson());
    }
}
}
