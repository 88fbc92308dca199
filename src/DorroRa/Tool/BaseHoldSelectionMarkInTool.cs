using UnityEngine;

namespace DorroRa.Tool
{
	/// <summary>The simulation editor's marker on a chosen board cell, showing its order in the swap.</summary>
	public class BaseHoldSelectionMarkInTool : MonoBehaviour
	{
		[SerializeField] UILabel indexLabel;

		public int Index { get; private set; }

		public void SetIndex(int index)
		{
			Index = index;
			if (indexLabel != null)
				indexLabel.text = index.ToString();
		}
	}
}
