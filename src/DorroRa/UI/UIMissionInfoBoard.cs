/*
 * Turns a stage's mission list into a grid of icon-and-count items. SetMissionInfo with missions
 * clears the data list, hides every pooled item, and converts each mission into one or more Data
 * entries. The list overload then fills a free pooled item, or a new prefab instance, for each
 * entry. It renames each item with its priority first so name order follows priority. Items stay
 * in missionItemObjects for reuse, and Init hides them, also on enable while
 * initAutomaticallyOnEnable is set. UIMissionItem_NGUI shows the icon and count.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DorroRa.UI {
	public class UIMissionInfoBoard : MonoBehaviour {
		
		[System.Serializable]
		public struct Data {
			public MissionType Type;
			public string IconName;
			public int Count;

			public Data (MissionType type) {
				Type = type;
				Count = 0;
				IconName = string.Empty;
			}
		}

		public GameObject MissionPrefab;
		public UIGrid uiGrid;
        private List<UIMissionItem> missionItemObjects = new List<UIMissionItem>();
		private List<Data> missionDataList = new List<Data>();

		public string preFix_MissionIconSpriteName = "missionIcon";
		public bool initAutomaticallyOnEnable = true;

		public void Init () {
			missionDataList.Clear();
			foreach(var item in missionItemObjects) {
				item.SetActive(false);
			}
		}

		private void OnEnable() {
			if( initAutomaticallyOnEnable ) {
				Init();
			}
		}

		public void SetMissionInfo (IEnumerable<MissionTable.MissionInfo> missions) {
			Init();

			foreach( var m in missions ) {
				switch( m.MissionType ) {
				// These types yield one entry with the total objective count, for example the icon
				// "missionIcon_IceClear".
				case MissionType.JellyClear:
				case MissionType.DrawingClear:
				case MissionType.StoneClear:
				case MissionType.TornadoClear:
				case MissionType.IceClear:
					{
						Data data = new Data(m.MissionType);
						data.Count = m.MissionObject.TotalObjectiveCount;
						data.IconName = string.Format("{0}_{1}", preFix_MissionIconSpriteName, m.MissionType);
						missionDataList.Add(data);
					}
					break;
				// These types yield one entry per objective, with the objective's category name
				// appended to the icon name.
				case MissionType.CakeMove:
				case MissionType.BlockClear:
				case MissionType.HyperClear:
					{
						foreach( var obj in m.MissionObject.objectives ) {
							Data data = new Data(m.MissionType);
							data.IconName = string.Format("{0}_{1}_{2}", preFix_MissionIconSpriteName, m.MissionType, m.MissionObject.GetStringMissionCategory(obj.category));
							data.Count = obj.count;
							missionDataList.Add(data);
						}
					}
					break;
				// Unknown types are logged and contribute no entry.
				default:
					Logger.LogError("[UIMissionInfoBoard]Unidentified mission type : " + m.MissionType);
					break;
                }
			}
			SetMissionInfo(missionDataList);
		}

        private UIMissionItem CreateMissionItem(Transform parent, string objectName, GameObject prefab) {
            foreach (var item in missionItemObjects) {
                // Reuses the first item whose IsUsing is false and instantiates a new one only
                // when none is free.
                if (!item.IsUsing()) return item;
            }

            GameObject go = null;
            UIMissionItem missionItem = null;
            go = NGUITools.AddChild(parent.gameObject, prefab);
            go.name = objectName;
            go.transform.parent = parent;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;
            missionItem = go.GetComponent<UIMissionItem>();
            missionItemObjects.Add(missionItem);
            return missionItem;
        }

        public void SetMissionInfo (List<Data> list) {
            // With no grid assigned, nothing is displayed even though the data list was built.
            if( uiGrid == null ) {
                return;
            }

            UIMissionItem missionItem = null;
            foreach( var data in list ) {
                missionItem = CreateMissionItem(uiGrid.transform, data.IconName, MissionPrefab);

                if( missionItem != null ) {
                    missionItem.SetMission(data.IconName, data.Count);
                    
                    int priority = UIMissionBase.GetMissionPriority(data.Type);
                    // For example, priority 12 gives "00000012_missionIcon_JellyClear". The zero
                    // padding keeps string order equal to numeric order up to eight digits.
                    missionItem.gameObject.name = string.Format("{0:D8}_{1}", priority, data.IconName);
                }
            }
			
			if (uiGrid != null) {
				uiGrid.Reposition();
			}
        }
	}

	public class UIMissionItem_NGUI : UIMissionItem {
		public UISprite Sprite_Icon;
		public UILabel Label_Count;

		/// <summary>
		/// Null components are skipped, and MakePixelPerfect resizes the sprite to the new icon's
		/// native size.
		/// </summary>
		public override void SetMission (string iconName, int count) {
			base.SetMission(iconName, count);

			if( Sprite_Icon != null ) {
				Sprite_Icon.spriteName = iconName;
				Sprite_Icon.MakePixelPerfect();
			}

			if( Label_Count != null ) {
				Label_Count.text = count.ToString();
			}
		}
	}
}
