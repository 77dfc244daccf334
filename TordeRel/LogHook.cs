using UnityEngine;

namespace TordeRel
{
	/// <summary>
	/// Hands on every message of the engine's log.
	/// </summary>
	public static class LogHook
	{
		public static event Application.LogCallback OnUnityLog;

		static LogHook()
		{
			Application.logMessageReceived += (message, stackTrace, type) =>
			{
				if (OnUnityLog != null)
					OnUnityLog(message, stackTrace, type);
			};
		}
	}
}
