// Part of the stand-in of the Unity engine (see README.md): UnityEvent and UnityAction, plain C#
// lists of listeners with no persistent (inspector) calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Listeners called in the order added; Invoke calls those present when it starts.</summary>
	[Serializable]
	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void Invoke()
		{
			foreach (UnityAction l in listeners.ToArray())
				l();
		}
	}

	/// <summary>Listeners called in the order added with the argument given to Invoke.</summary>
	[Serializable]
	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> l in listeners.ToArray())
				l(arg0);
		}
	}
}
