/*
 * Acts as one row in a list of game maps. It shows the row's position as a one-based number and
 * its nickname in editable inputs. It sends each button click and input submit to the MapInfoTool
 * singleton, passing the row's zero-based index. Awake binds the four buttons and starts the row
 * unselected. The owning list then calls SetMapIndex to place and highlight the row.
 */
using System;
using UnityEngine;

namespace DorroRa.Tool
{
	public class GameMapListItem : UIOptimizeListItem
	{
		[SerializeField]
		private UIInput		_inputIndex;

		private int			_index;
		public int			index
		{
			get{ return _index; }
			set
			{
				// Negative values clamp to 0, and the input shows the one-based position, so index
				// 4 displays "5".
				_index = Mathf.Max(value, 0);
				_inputIndex.value = (_index + 1).ToString();
			}
		}

		[SerializeField]
		private UIInput		_inputNickName;
		public string nickName
		{
			get{ return _inputNickName.value; }
			set
			{
				// A null value fills the input with the default name "NewStage".
				if (value == null)
					_inputNickName.value = "NewStage";
				else
					_inputNickName.value = value.ToString();				
			}
		}

		public GameObject Btn_ChangeWithUpperItem;
		public GameObject Btn_ChangeWithLowerItem;
		public GameObject Btn_ViewMap;
		public GameObject Btn_RemoveMap;

		public GameObject SelectedUI;

		private void Awake()
		{
			if (Btn_ChangeWithUpperItem != null)
			{
				// Setting null first drops any handler already on the listener, so each button
				// ends with only this one.
				UIEventListener.Get(Btn_ChangeWithUpperItem).onClick = null;
				UIEventListener.Get(Btn_ChangeWithUpperItem).onClick += OnUpArrowButtonClicked;
			}

			if (Btn_ChangeWithLowerItem != null)
			{
				UIEventListener.Get(Btn_ChangeWithLowerItem).onClick = null;
				UIEventListener.Get(Btn_ChangeWithLowerItem).onClick += OnDownArrowButtonClicked;
			}

			if (Btn_ViewMap != null)
			{
				UIEventListener.Get(Btn_ViewMap).onClick = null;
				UIEventListener.Get(Btn_ViewMap).onClick += OnGameMapEditButtonClicked;
			}

			if (Btn_RemoveMap != null)
			{
				UIEventListener.Get(Btn_RemoveMap).onClick = null;
				UIEventListener.Get(Btn_RemoveMap).onClick += OnGameMapDeleteButtonClicked;
			}

			// 리스팅 아이템 자기 자신을 기본 상태로(선택 해제) 세팅
			OnSelectedItem(false);
		}
		
		
		public void OnSubmitIndex()
		{
            // Converts the typed one-based text back to zero-based, clamped at 0: "3" gives 2 and
            // "0" gives 0.
            int input = Mathf.Max(Convert.ToInt32(_inputIndex.value) - 1, 0);

			// If the tool rejects the move, reassigning the current index rewrites the input and
			// discards the typed number.
			if (false == MapInfoTool.instance.SubmitIndex(index, input))
				this.index = this.index;
		}

		public void OnChangeNickName()
		{
			MapInfoTool.instance.ChangeNickName(this.index, this.nickName);
		}

		private void OnUpArrowButtonClicked(GameObject go)
		{
			MapInfoTool.instance.ChangeWithUpperItem(index);
		}

		private void OnDownArrowButtonClicked (GameObject go)
		{
			MapInfoTool.instance.ChangeWithLowerItem(index);
		}

		private void OnGameMapEditButtonClicked(GameObject go)
		{
			MapInfoTool.instance.SelectGameMap(this, index);
		}

		private void OnGameMapDeleteButtonClicked(GameObject go)
		{
			MapInfoTool.instance.RemoveGameMap(index);
		}

		public override void OnSelectedItem(bool selected)
		{
			if (SelectedUI != null)
				SelectedUI.SetActive(selected);
		}

		public void SetMapIndex(int mapIndex, bool selected)
		{
			this.index = mapIndex;

			OnSelectedItem(selected);
		}
	}
}
