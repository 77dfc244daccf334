// Stand-in for the engine's value types, clock, screen, log, application, preferences and
// inspector values: only what the project's scripts call. Not the engine itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero { get { return new Vector2(0, 0); } }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y); }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static float Distance(Vector3 a, Vector3 b)
		{
			float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
			return (float) System.Math.Sqrt(dx * dx + dy * dy + dz * dz);
		}

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMin { get { return x; } }
		public float yMin { get { return y; } }
		public float xMax { get { return x + width; } }
		public float yMax { get { return y + height; } }

		public bool Contains(Vector2 point)
		{
			return point.x >= x && point.x < xMax && point.y >= y && point.y < yMax;
		}

		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "(x:{0:F1}, y:{1:F1}, width:{2:F1}, height:{3:F1})", x, y, width, height); }
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a = 1f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public static class Mathf
	{
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static int CeilToInt(float f) { return (int) System.Math.Ceiling(f); }
		public static int RoundToInt(float f) { return (int) System.Math.Round(f, MidpointRounding.ToEven); }
		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
	}

	public static class Time
	{
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Reset()
		{
			deltaTime = time = realtimeSinceStartup = 0;
			frameCount = 0;
		}

		internal static void Advance(float seconds)
		{
			deltaTime = seconds;
			time += seconds;
			// Grows by the simulated step here, so it always equals time; in Unity
			// realtimeSinceStartup follows the wall clock.
			realtimeSinceStartup += seconds;
			frameCount++;
		}
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	/// <summary>
	/// The screen the host reports; the host may set its size, dpi and refresh rate.
	/// </summary>
	public static class Screen
	{
		public static int width = 1024;
		public static int height = 768;
		public static float dpi = 0;
		public static Resolution currentResolution = new Resolution { width = 1024, height = 768, refreshRate = 60 };
	}

	public static class QualitySettings
	{
		public static int maxQueuedFrames = 2;
		public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

		/// <summary>
		/// Always 3 here, whatever was set; Unity returns the current quality level.
		/// </summary>
		public static int GetQualityLevel() { return 3; }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return Environment.OSVersion.Platform + " " + (Environment.Is64BitOperatingSystem ? "x64" : "x86"); } }
		public static string operatingSystem { get { return Environment.OSVersion.VersionString; } }
		public static string deviceName { get { return Environment.MachineName; } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
	}

	public static class Input
	{
		/// <summary>
		/// No touch screen here, so there are never touches.
		/// </summary>
		public static Touch[] touches { get { return new Touch[0]; } }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public enum TextClipping { Overflow, Clip }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage { Chinese, Dutch, English, French, German, Italian, Japanese, Korean, Polish, Portuguese, Russian, Spanish, Swedish, Turkish, Unknown }

	public static class Debug
	{
		public static void Log(object message, Object context = null) { Write(LogType.Log, message); }
		public static void LogWarning(object message, Object context = null) { Write(LogType.Warning, message); }
		public static void LogError(object message, Object context = null) { Write(LogType.Error, message); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace); }

		static void Write(LogType type, object message, string stackTrace = null)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
			Application.RaiseLog(text, stackTrace ?? Environment.StackTrace, type);
		}
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		/// <summary>
		/// Fixed to false here; Unity returns true when running inside the Editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }

		/// <summary>
		/// A stand-in cannot vouch for a build.
		/// </summary>
		public static bool genuine { get { return false; } }

		public static string productName = "Game";
		public static string companyName = "DefaultCompany";
		public static int targetFrameRate = -1;

		/// <summary>
		/// The player's data folder on this machine; the host may point it elsewhere.
		/// </summary>
		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", companyName, productName);

		public static SystemLanguage systemLanguage
		{
			get { return Enum.TryParse(CultureInfo.CurrentUICulture.Parent.EnglishName, out SystemLanguage l) ? l : SystemLanguage.English; }
		}

		/// <summary>
		/// These machines have no network.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }

		/// <summary>
		/// Only prints the URL; Unity opens it with the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}
	}

	/// <summary>
	/// Kept in memory, written to PlayerPrefs.json under persistentDataPath on Save and on quit,
	/// read back at start.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		internal static void Load()
		{
			values = File.Exists(FilePath)
				? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
				: new Dictionary<string, JsonElement>();
		}

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			return values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : defaultValue;
		}

		public static void SetInt(string key, int value) { values[key] = JsonSerializer.SerializeToElement(value); }

		public static float GetFloat(string key, float defaultValue = 0)
		{
			return values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
		}

		public static void SetFloat(string key, float value) { values[key] = JsonSerializer.SerializeToElement(value); }

		public static string GetString(string key, string defaultValue = "")
		{
			return values.TryGetValue(key, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
		}

		public static void SetString(string key, string value) { values[key] = JsonSerializer.SerializeToElement(value); }
	}

	public static class JsonUtility
	{
		/// <summary>
		/// Sets the public and [SerializeField] fields named in the JSON, as the inspector would.
		/// </summary>
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			using (JsonDocument doc = JsonDocument.Parse(json))
				Overwrite(doc.RootElement, objectToOverwrite);
		}

		static void Overwrite(JsonElement json, object target)
		{
			foreach (JsonProperty p in json.EnumerateObject())
			{
				FieldInfo field = Serializer.SerializedFields(target.GetType()).FirstOrDefault(f => f.Name == p.Name);
				if (field != null)
					field.SetValue(target, Convert(p.Value, field.FieldType, field.GetValue(target)));
			}
		}

		static object Convert(JsonElement json, Type type, object current)
		{
			if (type.IsEnum)
				return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt32());
			if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList list = (IList) Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
				foreach (JsonElement item in json.EnumerateArray())
					list.Add(Convert(item, element, null));
				if (!type.IsArray)
					return list;
				Array array = Array.CreateInstance(element, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			if (json.ValueKind == JsonValueKind.Object)
			{
				object value = current ?? Activator.CreateInstance(type, true);
				Overwrite(json, value);
				return value;
			}
			return json.Deserialize(type);
		}
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class FormerlySerializedAs : Attribute
	{
		/// <summary>
		/// The old name is dropped here; Unity's attribute keeps it in its oldName property.
		/// </summary>
		public FormerlySerializedAs(string oldName) { }
	}
}

namespace UnityEngine.Internal
{
	[AttributeUsage(AttributeTargets.Parameter)]
	public class DefaultValueAttribute : Attribute
	{
		public DefaultValueAttribute(string value) { Value = value; }

		public object Value { get; }
	}
}
