/// <summary>
/// Stage variant with awake setup and notification binding switched off.
/// </summary>
public class StageForSimulation : Stage
{
    protected override void OnAwake() { }

    public override void LinkBindToNotiCenter() { }

    protected override void OnUpdate() => base.OnUpdate();
}
