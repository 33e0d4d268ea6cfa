using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

namespace FrigLib
{
	/// <summary>
	/// An event bus in the manner of ExecuteEvents: a receiver object registers for a handler
	/// interface, and Execute calls every component of that interface on the target object, or on
	/// every registered receiver when the target is null.
	/// </summary>
	public static class BroadcastSystem
	{
		public delegate void EventFunction<T>(T handler, BaseEventData eventData);

		// key: handler interface type
		private static Dictionary<Type, List<GameObject>> receiverDic = new Dictionary<Type, List<GameObject>>();

		public static void RegisterBroadcastReceiver<T>(GameObject receiver) where T : IEventSystemHandler
		{
			List<GameObject> receivers;
			if (!receiverDic.TryGetValue(typeof(T), out receivers))
			{
				receivers = new List<GameObject>();
				receiverDic.Add(typeof(T), receivers);
			}

			if (!receivers.Contains(receiver))
			{
				receivers.Add(receiver);
			}
		}

		public static void UnregisterBroadcastReceiver<T>(GameObject receiver) where T : IEventSystemHandler
		{
			List<GameObject> receivers;
			if (receiverDic.TryGetValue(typeof(T), out receivers))
			{
				receivers.Remove(receiver);
			}
		}

		/// <summary>
		/// A null target sends to every registered receiver; one destroyed without unregistering is
		/// dropped from the list here.
		/// </summary>
		public static void Execute<T>(GameObject target, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target != null)
			{
				ExecuteHandlers<T>(target, functor);
				return;
			}

			List<GameObject> receivers;
			if (!receiverDic.TryGetValue(typeof(T), out receivers))
			{
				return;
			}

			receivers.RemoveAll(receiver => receiver == null);

			// A handler may register or unregister receivers, so a copy is walked.
			List<GameObject> list = new List<GameObject>(receivers);
			for (int i = 0; i < list.Count; ++i)
			{
				if (list[i] != null)
				{
					ExecuteHandlers<T>(list[i], functor);
				}
			}
		}

		private static void ExecuteHandlers<T>(GameObject target, EventFunction<T> functor) where T : IEventSystemHandler
		{
			Component[] components = target.GetComponents<Component>();
			for (int i = 0; i < components.Length; ++i)
			{
				if (components[i] is T)
				{
					functor((T)(object)components[i], null);
				}
			}
		}
	}
}
