using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// A state machine driven by method names. Setting CurrentState to a value of the subclass's State
/// enum stops the old state's Enter coroutine, runs "&lt;old state&gt;Exit" when the subclass declares
/// it, starts "&lt;new state&gt;Enter" and calls OnChangeState. While a state is current, its
/// "&lt;state&gt;UpdateCoroutine" is started every Update and its "&lt;state&gt;FixedUpdateCoroutine" every
/// FixedUpdate, where declared. The methods are found by name, which is why they carry
/// [SkipRename] and the State enums [Skip].
/// </summary>
public class StateMachineBase : MonoBehaviour
{
	private const BindingFlags StateMethodFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	// key: type full name + "." + method name; a null value means the type has no such method.
	private static Dictionary<string, MethodInfo> stateMethodCache = new Dictionary<string, MethodInfo>();

	private object currentState;
	protected object lastState;

	public object CurrentState
	{
		get
		{
			return currentState;
		}
		set
		{
			ChangeState(value);
		}
	}

	void Awake()
	{
		OnAwake();
	}

	void Update()
	{
		StartStateCoroutine("UpdateCoroutine");
	}

	void FixedUpdate()
	{
		StartStateCoroutine("FixedUpdateCoroutine");
	}

	protected virtual void OnAwake()
	{
	}

	/// <summary>
	/// Called on every state change, after the new state's Enter has run to its first yield (the
	/// active unit GameManager's Enter sets is then the one OnChangeState sees).
	/// </summary>
	protected virtual void OnChangeState()
	{
	}

	/// <summary>
	/// The state coroutines are started by name, so StopCoroutine by name ends the old state's Enter
	/// even when it is the coroutine that set the new state.
	/// </summary>
	private void ChangeState(object state)
	{
		object oldState = currentState;

		lastState = oldState;
		currentState = state;

		if (oldState != null)
		{
			StopCoroutine(oldState.ToString() + "Enter");
			StartStateMethod(oldState.ToString() + "Exit");
		}

		if (state != null)
		{
			StartStateMethod(state.ToString() + "Enter");
		}

		OnChangeState();
	}

	/// <summary>
	/// The per-frame coroutines do one step's work: each is started anew every frame.
	/// </summary>
	private void StartStateCoroutine(string suffix)
	{
		if (currentState == null)
		{
			return;
		}

		StartStateMethod(currentState.ToString() + suffix);
	}

	/// <summary>
	/// Starts the coroutine of that name where the subclass declares it.
	/// </summary>
	private void StartStateMethod(string methodName)
	{
		if (FindStateMethod(GetType(), methodName) != null)
		{
			StartCoroutine(methodName);
		}
	}

	/// <summary>
	/// Looks from the subclass up to StateMachineBase, so private methods of a base (IntroBase) are
	/// found as well as overrides in the subclass (IntroBaseKorea).
	/// </summary>
	private static MethodInfo FindStateMethod(Type type, string methodName)
	{
		string key = type.FullName + "." + methodName;
		MethodInfo method;
		if (stateMethodCache.TryGetValue(key, out method))
		{
			return method;
		}

		method = null;
		for (Type t = type; t != null && t != typeof(StateMachineBase); t = t.BaseType)
		{
			MethodInfo found = t.GetMethod(methodName, StateMethodFlags, null, Type.EmptyTypes, null);
			if (found != null && typeof(IEnumerator).IsAssignableFrom(found.ReturnType))
			{
				method = found;
				break;
			}
		}

		stateMethodCache[key] = method;
		return method;
	}
}
