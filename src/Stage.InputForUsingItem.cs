public partial class Stage
{
	/// <summary>
	/// Picks a hold for the current item. With no item selected it clears picking. On a hit,
	/// MomoPunch and MagicWand only clear the input, DancingArms moves on to choosing a second
	/// jewel, and other items finish. A miss leaves this handler in place.
	/// </summary>
	class InputForUsingItem : IInput
	{
		ItemTypeInGame _itemType;

		public InputForUsingItem(ItemTypeInGame type)
		{
			_itemType = type;
		}

		public void Process(Stage s)
		{
			var selectedBaseHold = s.GetSelectedBaseHoldForUsingItem(_itemType);

			if (s._selectedItem == ItemTypeInGame.None)
			{
				s.PickClear();
			}
			else if (selectedBaseHold)
			{
				switch (_itemType)
				{
					case ItemTypeInGame.MomoPunch:
						s.NewInput(null);
						break;
					case ItemTypeInGame.MagicWand:
						s.NewInput(null);
						break;
					case ItemTypeInGame.DancingArms:
						var selectFirstJewel = new PickMagicSwapRhs(selectedBaseHold.jewel);
						s.NewInput(selectFirstJewel);
						s.ShowMagicGloveArround(selectedBaseHold.jewel); 
						break;
					default:
						s.FinishUsingItem();
						break;
				}
			}
		}
	}

	class PickMagicSwapRhs : IInput
	{
		public PickMagicSwapRhs(Jewel lhs)
		{
			this.lhs = lhs;
		}

		public Jewel lhs { get; private set; }

		public void Process(Stage s)
		{
			var selectedBaseHold = s.GetSelectedBaseHoldForUsingItem(ItemTypeInGame.DancingArms);

			// Ignores taps on nothing, on an empty hold, on a hold walled off from lhs's hold, or
			// on lhs itself.
			if (!selectedBaseHold || !selectedBaseHold.jewel || lhs.basehold.hasWall(selectedBaseHold))
				return;

			var rhs = selectedBaseHold.jewel;

			if (!rhs || lhs == rhs)
				return;

			if (lhs.IsNeighbor(rhs))
			{
				s.NewInput(null);
				Logger.Log("(" + lhs.x + ", " + lhs.y + ") swap (" + rhs.x + ", " + rhs.y + ")");
			}
			else
			{
				// A tap on a non-neighbour makes that jewel the new first pick.
				lhs = rhs;
				s.ShowMagicGloveArround(lhs);
			}
		}
	}
}
