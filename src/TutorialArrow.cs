/*
 * Shows a finger sprite on the MPUIButton of the same GameObject, placed by serialized position,
 * rotation and depth. Presses on that button are routed to a caller callback with the index given
 * to ShowArrow. The sprite object is static and shared by all arrows, so showing an arrow moves it
 * onto this button. The arrow removes itself when the lobby refresh notification arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TutorialArrow : MonoBehaviour
{
	MPUIButton target;
	/// <summary>
	/// Shared by every arrow; RemoveArrow on any arrow destroys it.
	/// </summary>
	static GameObject selectedObject = null;

	[SerializeField]
	private bool isAttachTarget;
	public bool IsAttachTarget { get { return isAttachTarget; } }
	[SerializeField]
	private int depth;
	int registerIndex;

	[SerializeField]
	private Vector3 startPosition;

	[SerializeField]
	private Vector3 movePosition;
	public Vector3 MovePosition { get { return movePosition; } }

	[SerializeField]
	private float rotation;

	[SerializeField]
	private float delay;

	[SerializeField]
	private EventDelegate onStarted;

	[SerializeField]
	private EventDelegate onEnded;

	EventDelegate onPress;

	private string texturePath = "Tutorial/Image/";
	private string textureName = "tuto_finger";

	private float scale = 1.5f;

	[SerializeField]
	private float tweenAlphaDuration = 0.1f;
	public float TweenAlphaDuration { get { return tweenAlphaDuration; } }

	[SerializeField]
	private float tweenPositionDuration = 0.5f;
	public float TweenPositionDuration { get { return tweenPositionDuration; } }

	void Awake()
	{
		target = this.gameObject.GetComponent<MPUIButton>();
	}

	public void RemoveArrow()
	{
		if (onPress != null)
		{
			target.onPress.Remove(onPress);
			onPress.Clear();
			onPress = null;
		}

		if (null != selectedObject)
		{
			selectedObject.SetActive(false);
			GameObject.Destroy(selectedObject);
			selectedObject = null;
		}
	}

	/// <summary>
	/// The old press handler is removed first so only one stays attached. The index is read at
	/// press time, so a later ShowArrow changes it.
	/// </summary>
	public void ChangedEventDelegate(Action<int> onPress)
	{
		if (this.onPress != null)
		{
			target.onPress.Remove(this.onPress);
			this.onPress.Clear();
			this.onPress = null;
		}

		this.onPress = new EventDelegate(() => { onPress(registerIndex); });
		target.onPress.Add(this.onPress);
	}

	public GameObject ShowArrow(int index, Action<int> onPress)
	{
		registerIndex = index;

		// 튜토리얼 시작 시 로직 시작
		if (onStarted != null)
			onStarted.Execute();

		// A missing texture returns null before onPress is wired or the sprite is placed.
		Texture texture = Resources.Load<Texture>(texturePath + textureName);
		if (null == texture)
		{
			Logger.LogError("[TutorialPopup/LoadImage]not found texture - " + textureName);
			return null;
		}

		if (null == selectedObject)
		{
			selectedObject = new GameObject(textureName);
		}
		selectedObject.transform.parent = target.transform;

		// The old UITexture is destroyed and a new one added, so texture, size and depth are set
		// fresh each time.
		UITexture ui = selectedObject.GetComponent<UITexture>();
		if (null != ui)
		{
			Destroy(ui);
		}

		ui = selectedObject.AddComponent<UITexture>();
		ui.mainTexture = texture;
		ui.MakePixelPerfect();

		ui.depth = depth;

		selectedObject.transform.localPosition = startPosition;
		selectedObject.transform.localEulerAngles = new Vector3(0, 0, rotation);
		selectedObject.transform.localScale = Vector3.one * scale;
		ChangedEventDelegate(onPress);
		selectedObject.SetActive(true);


		Action canceller = null;
		// canceller is declared before it is assigned so the handler can unregister itself. On the
		// first lobby refresh, the handler runs onEnded, removes the arrow and stops listening.
		canceller = Momo.NotiCenter.Instance.RegisterReceiver(Momo.NotiCenter.eNotification.OnLobbyRefreshed, () =>
		{
			// 튜토리얼 종료 시 로직 시작
			if (onEnded != null)
				onEnded.Execute();

			RemoveArrow();
			canceller();
		});

		return selectedObject;
	}

	public void HideArrow()
	{
		if (null != selectedObject)
		{
			selectedObject.SetActive(false);
		}
	}

	public void ClickMessage()
	{
		// 튜토리얼 종료 시 로직 시작
		if (onEnded != null)
			onEnded.Execute();

		target.FakeClickMessage();
	}
}
