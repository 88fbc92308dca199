/*
 * Builds a grid of reserved-block slots under a child root and lets the user paint or clear them
 * with the mouse while the grid is shown. Keys 1–7 pick the category that a left click writes into
 * a slot, and a right click clears a slot. Slots are grouped by column x in reservedBlockSlots,
 * and SetData and GetData convert between those columns and ReserveBlockColorData lists. Init must
 * run before SetData or ShowReservedSlot, because both need the root and the columns that Init
 * creates.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using DorroRa.InGame;

namespace DorroRa.Tool
{
    public class UIReservedBlockSlotContainer : MonoBehaviour
    {
        public UIReservedBlockSlot ReservedBlockSlotPrefab;

		/// <summary>
		/// Parent of every slot object; toggling it shows or hides the whole grid.
		/// </summary>
		private GameObject reservedSlotsRoot;

		private bool init = false;
		/// <summary>
		/// Category index that a left click writes into a slot; -1 while the grid is hidden.
		/// </summary>
		private int selectedCategory = 0;

		public tk2dSprite uiSelectedCategoryImage;

		/// <summary>
		/// Every slot ever instantiated, kept so CreateReservedBlockSlot can reuse an idle one.
		/// </summary>
		private List<UIReservedBlockSlot> slotContainer = new List<UIReservedBlockSlot>();

		/// <summary>
		/// Column x mapped to its slots, in increasing y order, as AddReservedPosition appends
		/// them.
		/// </summary>
		private Dictionary<int, List<UIReservedBlockSlot>> reservedBlockSlots = new Dictionary<int, List<UIReservedBlockSlot>>();

		void OnGUI()
		{
			var current = Event.current;

			// OnGUI stops running once ShowReservedSlot disables this component, so category keys
			// only work while the grid is visible.
			if ( current.isKey )
			{
				switch ( current.keyCode )
				{
				case KeyCode.Alpha1:
				case KeyCode.Alpha2:
				case KeyCode.Alpha3:
				case KeyCode.Alpha4:
				case KeyCode.Alpha5:
				case KeyCode.Alpha6:
				case KeyCode.Alpha7:
					// Maps the key to a zero-based category: Alpha1 gives 0 and Alpha7 gives 6.
					SetSelectedCategory( (int)current.keyCode - (int)KeyCode.Alpha1 );
					break;
				}
			}
		}

		UIReservedBlockSlot slot;
		void Update()
		{
			if ( Input.GetMouseButtonUp( 0 ) )
			{
				// Only the first collider under the cursor counts, and it must carry
				// UIReservedBlockSlot itself, so a click on any other collider does nothing.
				slot = SelectedSlot( Input.mousePosition );
				if ( null != slot )
				{
					slot.SettingSlot( selectedCategory );
				}
			}
			else if ( Input.GetMouseButtonUp( 1 ) )
			{
				slot = SelectedSlot( Input.mousePosition );
				if ( null != slot )
				{
					slot.ClearSlot();
				}
			}
		}

		private GameObject Raycast( Vector3 pos )
		{
			Ray ray = Camera.main.ScreenPointToRay( pos );
			RaycastHit hit;

			if ( Physics.Raycast( ray, out hit ) )
			{
				return hit.collider.gameObject;
			}

			return null;
		}

		private UIReservedBlockSlot SelectedSlot( Vector3 pos )
		{
			GameObject hit = Raycast( pos );
			if ( null != hit )
			{
				return hit.GetComponent<UIReservedBlockSlot>();
			}

			return null;
		}

		private void SetSelectedCategory( int category )
		{
			selectedCategory = category;
			if ( null != uiSelectedCategoryImage )
			{
				uiSelectedCategoryImage.gameObject.SetActive( category >= 0 );
				if ( category >= 0 )
				{
					// Sprite names are one-based, so category 0 selects the prefix followed by 1.
					uiSelectedCategoryImage.SetSprite( string.Format( "{0}{1}", Momo.SpriteNames.Block.BlockPrefix, category + 1 ) );
				}
			}
		}

        public void Init()
        {
			// The grid is built once, covering columns 2 through 6 with four slots each; later
			// calls only hide it.
			if ( !init )
			{
				if ( null != reservedSlotsRoot )
				{
					GameObject.DestroyImmediate( reservedSlotsRoot );
				}

				if ( null == reservedSlotsRoot )
				{
					reservedSlotsRoot = new GameObject();
					reservedSlotsRoot.transform.parent = transform;
				}

				slotContainer.Clear();

				AddReservedPosition( 2 );
				AddReservedPosition( 3 );
				AddReservedPosition( 4 );
				AddReservedPosition( 5 );
				AddReservedPosition( 6 );

				init = true;
			}

			// A freshly created root starts active, so this first hide passes the state-change
			// check and also disables the component.
			ShowReservedSlot( false );
        }

		/// <summary>
		/// Only slots present at this call get the callback, and each change reports a full GetData
		/// snapshot.
		/// </summary>
		public void SetSlotAction( Action<List<ReserveBlockColorData>> onChangedData )
		{
			foreach ( var item in reservedBlockSlots )
			{
				item.Value.ForEach( ( slot ) =>
				{
					slot.SetSlotAction( () =>
					{
						onChangedData( GetData() );
					} );
				} );
			}
		}

		private void InitSlot()
		{
			foreach ( var item in reservedBlockSlots )
			{
				item.Value.ForEach( ( slot ) =>
				{
					slot.Init();
				} );
			}
		}

		/// <summary>
		/// Resets every slot and shows the grid, then fills each column top to bottom from blocks,
		/// using -1 past the end of the list. For example, blocks [3,1] over four slots gives 3, 1,
		/// -1, -1, and any blocks beyond the slot count are ignored.
		/// </summary>
		public void SetData( List<ReserveBlockColorData> reserveBlockColorDatas )
		{
			InitSlot();

			ShowReservedSlot( true );

			reserveBlockColorDatas.ForEach( ( slotData ) =>
			{
				// A column that Init did not create is built on demand with the default four rows.
				if ( !reservedBlockSlots.ContainsKey( slotData.coordX ) )
				{
					AddReservedPosition( slotData.coordX );
				}

				int i = 0;
				reservedBlockSlots[slotData.coordX].ForEach( ( slot ) =>
				{
					slot.SetBlock( slotData.blocks.Count <= i ? -1 : slotData.blocks[i] );
					++i;
				} );
			} );
		}

		/// <summary>
		/// Produces one entry per column, in dictionary order, with each slot's Category in slot
		/// order.
		/// </summary>
		public List<ReserveBlockColorData> GetData()
		{
			List<ReserveBlockColorData> list = new List<ReserveBlockColorData>();
			ReserveBlockColorData slotData;

			foreach ( var item in reservedBlockSlots )
			{
				slotData = new ReserveBlockColorData( item.Key );
				list.Add( slotData );

				item.Value.ForEach( ( slot ) =>
				{
					slotData.Add( slot.Category );
				} );
			}

			return list;
		}



		public void ShowReservedSlot( bool show )
        {
			// Acts only when the visibility actually changes. Showing resets the category to 0,
			// and hiding sets it to -1, which hides the category image.
			if ( null != reservedSlotsRoot && reservedSlotsRoot.activeSelf != show )
            {
				this.enabled = show;

				SetSelectedCategory( show ? 0 : -1 );

				reservedSlotsRoot.SetActive( show );
			}
		}

		private UIReservedBlockSlot CreateReservedBlockSlot( BaseHold target )
		{
			if ( null != target )
			{
				// Reuses a slot whose IsUsing is false and that no column holds before making a new one. A reused slot
				// keeps the name of the position it was first created for.
				UIReservedBlockSlot slot = slotContainer.Find( slot0 => slot0.IsUsing == false && !reservedBlockSlots.Values.Any( l => l.Contains( slot0 ) ) );
				if ( null == slot )
				{
					slot = Instantiate( ReservedBlockSlotPrefab, reservedSlotsRoot.transform );
					slot.name = string.Format( "slot_{0}_{1}", target.posX, target.posY );
					slotContainer.Add( slot );
				}

				if ( null != slot )
				{
					slot.SetBaseHold( target );
					return slot;
				}
			}
			return null;
		}

		/// <summary>
		/// Default column shape: rows 6 through 9.
		/// </summary>
		private void AddReservedPosition( int x )
		{
			AddReservedPosition( x, 6, 4 );
		}

		private void AddReservedPosition( int x, int startY, int count )
		{
			// Calling this again for an existing column re-inits its current slots and then
			// appends count more after them.
			if ( !reservedBlockSlots.ContainsKey( x ) )
			{
				reservedBlockSlots.Add( x, new List<UIReservedBlockSlot>() );
			}

			Stage stage = MapInfoTool.instance._controls._stage;

			reservedBlockSlots[x].ForEach( ( slot ) =>
			{
				slot.Init();
			} );

			BaseHold BH;
			for ( int i = 0; i < count; i++ )
			{
				BH = stage.GetBaseHold( x, startY + i, false );
				reservedBlockSlots[x].Add( CreateReservedBlockSlot( BH ) );
			}
		}
	}
}
