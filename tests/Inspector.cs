using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Scene building the engine's way, and the log as the engine raises it.
/// </summary>
static class Inspector
{
	/// <summary>
	/// Adds the component to an inactive object, sets its inspector values, then activates the
	/// object, so that Awake sees the values.
	/// </summary>
	public static T Add<T>(GameObject go, string json = "{}") where T : Component
	{
		bool active = go.activeSelf;
		go.SetActive(false);
		T component = go.AddComponent<T>();
		JsonUtility.FromJsonOverwrite(json, component);
		go.SetActive(active);
		return component;
	}

	/// <summary>
	/// Sets an inspector reference that is not public, as the scene file would.
	/// </summary>
	public static void SetReference(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
}

sealed class LogCapture : IDisposable
{
	public readonly List<string> messages = new List<string>();

	public LogCapture() { Application.logMessageReceived += OnLog; }

	void OnLog(string message, string stackTrace, LogType type) { messages.Add(type + ": " + message); }

	public void Dispose() { Application.logMessageReceived -= OnLog; }
}
