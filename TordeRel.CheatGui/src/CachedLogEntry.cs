/*
 * Holds one Unity log record and turns its type, message and stack trace into a display string
 * kept in cachedText.
 */
using UnityEngine;
namespace TordeRel.CheatGui
{
	public class CachedLogEntry
	{
		public string logMessage;

		public string stackTrace;

		public LogType logMessageType;

		public string cachedText;

		public int cachedHeight;

		public void BuildDisplay()
		{
			// A log type with no case here leaves cachedText unchanged.
			switch (logMessageType)
			{
			case LogType.Assert:
				cachedText = "Assert: " + logMessage;
				break;
			case LogType.Log:
				cachedText = logMessage;
				break;
			case LogType.Warning:
				// Warnings, errors and exceptions append the stack trace, while asserts and plain
				// logs show only the message.
				cachedText = "Warning: " + logMessage + "\n\tStacktrace:" + stackTrace;
				break;
			case LogType.Error:
				cachedText = "Error: " + logMessage + "\n\tStacktrace:" + stackTrace;
				break;
			case LogType.Exception:
				cachedText = "Exception: " + logMessage + "\n\tStacktrace:" + stackTrace;
				break;
			}
		}
	}
}
