public partial class Stage : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Base for the passives the stage keeps in _passives; both defaults do nothing.
	/// </summary>
	public class IPassive
	{
		public virtual bool HoldStageUpdate()
		{
			return false;
		}

		public virtual void Process(Stage s)
		{
		}
	}
}
