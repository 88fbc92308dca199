/*
 * Turns Unity touches into gesture events for subscribed handlers. UpdateTouchHandler, called from
 * outside each frame, sends two-finger input to pinch detection and one-finger input to drag and
 * swipe detection, and both feed BroadcastToObservers. Delivery is serialized: a gesture waits in
 * jestureList until every handler subscribed to it calls the completion action it was given.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TouchHandler : MonoBehaviour
{
	public delegate bool CheckedDelegate();

	public enum eSwipeJesture
	{
		Unknown,
		PinchToZoom,
		EndedPinchToZoom,
		BeganDrag,
		Drag,
		EndedDrag, 
		Swipe_LeftToRight,
		Swipe_RightToLeft,
	}

	/// <summary>
	/// This is the minimum horizontal travel in screen pixels for a swipe; checkTime is the longest
	/// a swipe may take, in seconds.
	/// </summary>
	[SerializeField] float swipeDetectThreshold = 40.0f;
	float checkTime = 0.5f;

	public bool Enabled { get; set; }

	bool touchStarted = false;
	float touchTimeSpan = 0.0f;
	public CheckedDelegate Checked;
	Vector3 startTouchPosition = Vector3.zero;
	Vector3 releaseTouchPosition = Vector3.zero;
	/// <summary>
	/// Each handler receives a completion action to call when it is done, plus the gesture's
	/// arguments, which may be null.
	/// </summary>
	Dictionary<eSwipeJesture, List<Action<Action, object[]>>> jestureHandlerTable = new Dictionary<eSwipeJesture, List<Action<Action, object[]>>>();

	public Action SubscribeSwipe(eSwipeJesture jestureType, Action<Action, object[]> onJesture)
	{
		List<Action<Action, object[]>> handlerList = null;
		if (jestureHandlerTable.ContainsKey(jestureType))
		{
			handlerList = jestureHandlerTable[jestureType];
		}
		else
		{
			handlerList = new List<Action<Action, object[]>>();
			jestureHandlerTable.Add(jestureType, handlerList);
		}
		
		handlerList.Add(onJesture);

		// Calling the returned action removes this handler from its gesture's list, while the list
		// itself stays in the table.
		return () =>
		{
			handlerList.Remove(onJesture);
		};
	}

	private void Start()
	{
		Enabled = true;
	}

	public void UpdateTouchHandler()
	{
		if (!Enabled) return;
		if (0 == Input.touchCount) return;

		if (1 < Input.touchCount)
		{
			CheckDeviceZoom();
		}
		else if (1 == Input.touchCount)
		{
			CheckDeviceSwipe();
		}
	}

	public void Reset()
	{
		startTouchPosition = Vector3.zero;
		releaseTouchPosition = Vector3.zero;
		touchStarted = false;
	}

	/// <summary>
	/// This is the mouse counterpart of CheckDeviceSwipe, with mouse button 0 standing in for the
	/// touch phases.
	/// </summary>
	void CheckMouseSwipe()
	{
		if (Input.GetMouseButtonDown(0))
		{
			touchTimeSpan = 0;
			touchStarted = true;
			startTouchPosition = Input.mousePosition;
			releaseTouchPosition = startTouchPosition;

			BroadcastToObservers(eSwipeJesture.BeganDrag, null);
		}
		else if (Input.GetMouseButton(0))
		{
			touchTimeSpan += Time.deltaTime;

			releaseTouchPosition = Input.mousePosition;

			Vector3 dragScreenPixelDistance = UICamera.mainCamera.ScreenToWorldPoint(releaseTouchPosition) - UICamera.mainCamera.ScreenToWorldPoint(startTouchPosition);
			BroadcastToObservers(eSwipeJesture.Drag, new object[] { dragScreenPixelDistance });
		}
		else if (Input.GetMouseButtonUp(0))
		{
			releaseTouchPosition = Input.mousePosition;
			BroadcastSwipe();
		}
	}

	void CheckDeviceSwipe()
	{
		if(1 != Input.touchCount) return;

		Touch touch = Input.touches[0];

		if (TouchPhase.Began == touch.phase)
		{
			touchTimeSpan = 0;
			touchStarted = true;
			startTouchPosition = touch.position;
			releaseTouchPosition = startTouchPosition;

			BroadcastToObservers(eSwipeJesture.BeganDrag, null);
		}
		else if (TouchPhase.Moved == touch.phase)
		{
			// Time accumulates only on frames where the finger moves, so holding a finger still
			// does not count toward checkTime.
			touchTimeSpan += Time.deltaTime;

			releaseTouchPosition = touch.position;

			// The drag distance is the world-space difference between the current and start
			// points, both projected through UICamera.mainCamera.
			Vector3 dragScreenPixelDistance = UICamera.mainCamera.ScreenToWorldPoint(releaseTouchPosition) - UICamera.mainCamera.ScreenToWorldPoint(startTouchPosition);
			BroadcastToObservers(eSwipeJesture.Drag, new object[] { dragScreenPixelDistance });
		}
		else if (TouchPhase.Ended == touch.phase)
		{
			releaseTouchPosition = touch.position;

			BroadcastSwipe();
		}
	}

	void CheckDeviceZoom()
	{
		if (Input.touchCount != 2) return;

		Touch firstTouch = Input.GetTouch(0);
        Touch secondTouch = Input.GetTouch(1);

        // Find the position in the previous frame of each touch.
        Vector2 firstTouchPrevPos = firstTouch.position - firstTouch.deltaPosition;
        Vector2 secondTouchPrevPos = secondTouch.position - secondTouch.deltaPosition;

        // Find the magnitude of the vector (the distance) between the touches in each frame.
		float prevTouchDeltaMag = (firstTouchPrevPos - secondTouchPrevPos).magnitude;
        float touchDeltaMag = (firstTouch.position - secondTouch.position).magnitude;
        
        // Find the difference in the distances between each frame.
		float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

  		BroadcastToObservers(eSwipeJesture.PinchToZoom, new object[] { deltaMagnitudeDiff });

		if (TouchPhase.Ended == secondTouch.phase)
		{
			// When one finger lifts, the start point moves to the remaining finger, so a following
			// one-finger Moved without a new Began measures from there.
			startTouchPosition = firstTouch.position;
			BroadcastToObservers(eSwipeJesture.EndedPinchToZoom, null);
		}

		if (TouchPhase.Ended == firstTouch.phase)
		{
			startTouchPosition = secondTouch.position;
			BroadcastToObservers(eSwipeJesture.EndedPinchToZoom, null);
		}
	}

	void BroadcastSwipe()
	{
		// For example, a start x of 100 and a release x of 160 after 0.3 s gives dx=60 > 40, so
		// Swipe_LeftToRight is sent. The same move over 0.6 s, or any move of 40 px or less, gives
		// EndedDrag.
		if (touchTimeSpan < checkTime)
		{
			// horizontal
			float dx = releaseTouchPosition.x - startTouchPosition.x;
			if (Mathf.Abs(dx) > swipeDetectThreshold)
			{
				// touchStarted is false when no Began was seen since the last Reset, and the swipe
				// is then discarded.
				if (false == touchStarted)
				{
					Reset();
					return;
				}

				if (dx > 0)
				{
					BroadcastToObservers(eSwipeJesture.Swipe_LeftToRight, null);
				}
				else
				{
					BroadcastToObservers(eSwipeJesture.Swipe_RightToLeft, null);
				}
			}
			else
			{
				BroadcastToObservers(eSwipeJesture.EndedDrag, null);
			}

			// vertical - skip
			float dy = releaseTouchPosition.y - startTouchPosition.y;
			if (Mathf.Abs(dy) > swipeDetectThreshold)
			{

			}
		}
		else
		{
			BroadcastToObservers(eSwipeJesture.EndedDrag, null);
		}
		
		Reset();
	}

	List<JestureEvent> jestureList = new List<JestureEvent>();

	class JestureEvent
	{
		public eSwipeJesture jestureType;
		public object[] arguments;
	}

	void BroadcastToObservers(eSwipeJesture jestureType, object[] arguments)
	{
		// Only one event is queued at a time. New gestures are dropped until every handler calls the
		// completion action it received.
		if (0 < jestureList.Count) return;

		// Gestures with no subscribers are never queued, so they cannot hold back later gestures.
		if (jestureHandlerTable.ContainsKey(jestureType) && 0 < jestureHandlerTable[jestureType].Count)
		{
			JestureEvent jestureEvent = new JestureEvent();
			jestureEvent.jestureType = jestureType;
			jestureEvent.arguments = arguments;

			jestureList.Add(jestureEvent);

			CheckBroadcastToObservers();
		}
	}

	bool _bAction = false;
	void CheckBroadcastToObservers()
	{
		if (0 == jestureList.Count) return;
		
		if(false == _bAction)
		{
			_bAction = true;
			JestureEvent jestureEvent = jestureList[0];
			// The count is fixed when delivery starts, so handlers added or removed meanwhile
			// don't change how many completions are awaited, and a completion called twice counts
			// twice.
			int pending = jestureHandlerTable[jestureEvent.jestureType].Count;
			jestureHandlerTable[jestureEvent.jestureType].ForEach((action) =>
			{
				action(() =>
				{
					// The last completion dequeues the event. Since BroadcastToObservers drops
					// events while one is queued, the re-check finds the list empty and sends
					// nothing.
					if (--pending != 0) return;
					jestureList.Remove(jestureEvent);

					_bAction = false;
					CheckBroadcastToObservers();

				}, jestureEvent.arguments);
			});
		}
		
	}
}
