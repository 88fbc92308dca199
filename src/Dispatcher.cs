/*
 * Routes incoming server messages to registered callbacks, keyed by the integer ID each message
 * type reports through GetID. Three maps hold handlers: persistent response handlers, response
 * handlers that run once, and push handlers that combine into multicast delegates. DispatchRes and
 * DispatchPush walk a message list, look up each message's ID and call the stored delegate with
 * DynamicInvoke, because the maps hold untyped Delegate values. Response dispatch tries the
 * persistent map first and falls back to the one-shot map; push dispatch uses only the push map.
 */
using System;
using System.Collections.Generic;
using DorroRa;

public class Dispatcher
{
	public delegate void PushHandler<T>(T message);
	public delegate void ResHandler<MOMO_RES_Header, T>(MOMO_RES_Header header, T message);
	
	public Dispatcher()
	{

	}

	public void ResetAllHandler()
	{
		_resHandlerDic.Clear();		
		_pushHandlerDic.Clear();		
	}

	/// <summary>
	/// Values are typed ResHandler or PushHandler delegates stored as Delegate; the Add and Remove
	/// methods cast them back using the same T that produced the key.
	/// </summary>
	Dictionary<int, Delegate> _resHandlerDic = new Dictionary<int, Delegate>();
	Dictionary<int, Delegate> _pushHandlerDic = new Dictionary<int, Delegate>();
	/// <summary>
	/// Holds at most one handler per message ID, and the entry is removed once a matching response
	/// has been handled without an exception.
	/// </summary>
	Dictionary<int, Delegate> _resHandlerDicForOnce = new Dictionary<int, Delegate>();

	public void AddResHandler<T>(ResHandler<STAR_RES_Header, T> handler) where T : XDR.IMessage, new()
	{
		// An instance is created only to read its ID and name, which is why T needs a
		// parameterless constructor.
		T msg = new T();
		int msgID = msg.GetID();

		Delegate findDelegate;
		if(_resHandlerDic.TryGetValue(msgID, out findDelegate))
		{
			ResHandler<STAR_RES_Header, T> resHandler = (ResHandler<STAR_RES_Header, T>)findDelegate;

			resHandler = handler;
			_resHandlerDic[msgID] = resHandler;

			Logger.Log("add res Handler - msgName : " + msg.GetName());
		}
		else
		{
			_resHandlerDic[msgID] = handler;

			Logger.Log("insert res Handler - msgName : " + msg.GetName());
		}
	}

	public void AddPushHandler<T>(PushHandler<T> handler) where T : XDR.IMessage, new()
	{
		T msg = new T();
		int msgID = msg.GetID();

		Delegate findDelegate;
		if (_pushHandlerDic.TryGetValue(msgID, out findDelegate))
		{
			PushHandler<T> resHandler = (PushHandler<T>)findDelegate;

			// Combining with += lets several subscribers share one push ID, and they run in the
			// order they were added.
			resHandler += handler;
			_pushHandlerDic[msgID] = resHandler;

			Logger.Log("add push Handler - msgName : " + msg.GetName());
		}
		else
		{
			_pushHandlerDic[msgID] = handler;

			Logger.Log("insert push Handler - msgName : " + msg.GetName());
		}
	}

	public void AddResHandlerForOnce<T>(ResHandler<STAR_RES_Header, T> handler) where T : XDR.IMessage, new()
	{
		T msg = new T();
		int msgID = msg.GetID();

		// A second registration for the same ID is refused with an error log, and the first
		// handler stays in place.
		if (_resHandlerDicForOnce.ContainsKey(msgID))
		{
			Logger.LogError("[Dispatcher]Already registered handler - " + msgID);
			return;
		}
		_resHandlerDicForOnce.Add(msgID, handler);		
	}

	public void RemoveResHandler<T>(ResHandler<STAR_RES_Header, T> handler) where T : XDR.IMessage, new()
	{
		T msg = new T();
		int msgID = msg.GetID();

		Delegate findDelegate;
		if (_resHandlerDic.TryGetValue(msgID, out findDelegate))
		{
			ResHandler<STAR_RES_Header, T> resHandler = (ResHandler<STAR_RES_Header, T>)findDelegate;

			// Removing the last subscriber leaves null, so the key is deleted and dispatch for
			// that ID goes to the once map or logs that no handler was found.
			resHandler -= handler;
			if (resHandler == null)
				_resHandlerDic.Remove(msgID);
			else
				_resHandlerDic[msgID] = resHandler;

			Logger.Log("Remove res handler : " + msg.GetName());
		}
	}

	public void RemovePushHandler<T>(PushHandler<T> handler) where T : XDR.IMessage, new()
	{
		T msg = new T();
		int msgID = msg.GetID();

		Delegate findDelegate;
		if (_pushHandlerDic.TryGetValue(msgID, out findDelegate))
		{
			PushHandler<T> resHandler = (PushHandler<T>)findDelegate;

			resHandler -= handler;
			if (resHandler == null)
				_pushHandlerDic.Remove(msgID);
			else
				_pushHandlerDic[msgID] = resHandler;
		}
	}

	public void DispatchRes(STAR_RES_Header header, List<XDR.IMessage> messageList)
	{
		foreach(XDR.IMessage message in messageList)
		{
			Delegate resHandler;
			// A persistent handler takes priority, so a one-shot handler for the same ID is not
			// called while a persistent one is registered.
			if (_resHandlerDic.TryGetValue(message.GetID(), out resHandler))
			{
				try
				{
					Logger.LogWarning("start response dispatch : " + message.GetName());
					// When the handler throws, DynamicInvoke wraps the exception in a
					// TargetInvocationException, and the catch below logs that wrapper.
					resHandler.DynamicInvoke(header, message);
					Logger.LogWarning("end response dispatch : " + message.GetName());
				}
				catch (Exception e)
				{
					Logger.LogWarning(e.Message);
					Logger.LogError(e.StackTrace);
				}
			}
			else if (_resHandlerDicForOnce.ContainsKey(message.GetID()))
			{
				try
				{
					resHandler = _resHandlerDicForOnce[message.GetID()];
					resHandler.DynamicInvoke(header, message);
					// Removal comes after the call, so if the handler throws, the entry stays and
					// runs again on the next matching response.
					_resHandlerDicForOnce.Remove(message.GetID());
				}
				catch (Exception e)
				{
					Logger.LogWarning(e.Message);
					Logger.LogError(e.StackTrace);
				}
			}
			else
			{
				Logger.LogError("handler not found : MsgName( " + message.GetName() + " ), MsgID( " + message.GetID() + " )");
			}
		}
	}

	public void DispatchPush(List<XDR.IMessage> messageList)
	{
		foreach(XDR.IMessage message in messageList)
		{
			Delegate pushHandler;
			if(_pushHandlerDic.TryGetValue(message.GetID(), out pushHandler))
			{
				Logger.LogWarning("start push dispatch : " + message.GetName());
				// This call has no try/catch, so a throwing push handler ends the loop and the
				// remaining messages in the list are not dispatched.
				pushHandler.DynamicInvoke(message);
				Logger.LogWarning("end push dispatch : " + message.GetName());
			}
			else
			{
				Logger.Log("handler not found : MsgName( " + message.GetName() + " ), MsgID( " + message.GetID() + " )");
			}
		}
	}
}
