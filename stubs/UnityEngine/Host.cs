// Stand-in for the engine's player loop: the host program drives frames, quits, builds scenes
// and queues IMGUI input through this class. Not engine API; the engine itself does not run here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>
		/// Seconds that one frame advances the clock.
		/// </summary>
		public const float frameTime = 1f / 60f;

		class Routine
		{
			public MonoBehaviour owner;
			public Coroutine handle;
			public Stack<IEnumerator> stack = new Stack<IEnumerator>();
			public object waitingFor;
			public float resumeAt;
			public int startFrame;
		}

		sealed class PlayerLoopContext : SynchronizationContext
		{
			public readonly Queue<(SendOrPostCallback, object)> posted = new Queue<(SendOrPostCallback, object)>();

			public override void Post(SendOrPostCallback d, object state)
			{
				lock (posted)
					posted.Enqueue((d, state));
			}
		}

		/// <summary>
		/// A control that the last OnGUI pass drew.
		/// </summary>
		public class Control
		{
			public string kind;
			public Rect rect;
			public string text;

			public override string ToString() { return kind + " '" + text + "' " + rect; }
		}

		static readonly List<Routine> routines = new List<Routine>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static PlayerLoopContext context = new PlayerLoopContext();
		static string pendingScene;

		internal static Vector2? clickAt;
		internal static Vector2? typeAt;
		internal static string typedText;
		internal static List<Control> drawing = new List<Control>();

		/// <summary>
		/// The controls drawn by the last OnGUI pass, in drawing order, with their rects on screen.
		/// </summary>
		public static List<Control> controls = new List<Control>();

		/// <summary>
		/// Destroys every object and starts a new player at frame 0 with its persistent data in
		/// the given folder (a new temporary one when null).
		/// </summary>
		public static void Reset(string persistentDataPath = null)
		{
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.transform.parent == null)
					go.DestroyHierarchy();
			GameObject.all.Clear();
			routines.Clear();
			sceneBuilders.Clear();
			pendingScene = null;
			clickAt = typeAt = null;
			controls = new List<Control>();
			GUI.skin = new GUISkin();
			context = new PlayerLoopContext();
			SynchronizationContext.SetSynchronizationContext(context);
			Time.Reset();
			SceneManager.activeScene = new Scene("");
			Application.persistentDataPath = persistentDataPath ?? Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Application.persistentDataPath);
			PlayerPrefs.Load();
		}

		/// <summary>
		/// Registers what builds the scene of that name when it is loaded.
		/// </summary>
		public static void RegisterScene(string name, Action builder)
		{
			sceneBuilders[name] = builder;
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
				Frame();
		}

		/// <summary>
		/// Runs frames until the condition holds; false when it still fails after maxFrames.
		/// </summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 600)
		{
			for (int i = 0; i < maxFrames && !condition(); i++)
				Frame();
			return condition();
		}

		/// <summary>
		/// One frame: Start, Update, coroutines, posted continuations, one OnGUI pass, then a
		/// pending scene load.
		/// </summary>
		public static void Frame()
		{
			SynchronizationContext.SetSynchronizationContext(context);
			Time.Advance(frameTime);
			foreach (MonoBehaviour b in Live())
				if (!b.started && b.isActiveAndEnabled)
				{
					b.started = true;
					Send(b, "Start");
				}
			foreach (MonoBehaviour b in Live())
				if (b.started && b.isActiveAndEnabled)
					Send(b, "Update");
			foreach (Routine r in routines.ToArray())
				if (routines.Contains(r) && IsReady(r))
					Step(r);
			Pump();
			GuiPass();
			if (pendingScene != null)
			{
				string scene = pendingScene;
				pendingScene = null;
				SceneManager.Load(scene);
			}
		}

		/// <summary>
		/// Quits the player: OnApplicationQuit on every object, then the preferences are saved.
		/// </summary>
		public static void Quit()
		{
			foreach (MonoBehaviour b in Live())
				Send(b, "OnApplicationQuit");
			PlayerPrefs.Save();
		}

		/// <summary>
		/// Queues a click at a screen point for the next OnGUI pass.
		/// </summary>
		public static void Click(float x, float y)
		{
			clickAt = new Vector2(x, y);
		}

		/// <summary>
		/// Queues typing that replaces the text of the field at a screen point in the next OnGUI
		/// pass.
		/// </summary>
		public static void Type(float x, float y, string text)
		{
			typeAt = new Vector2(x, y);
			typedText = text;
		}

		/// <summary>
		/// Clicks the middle of the first control of the last pass whose text is given, and runs
		/// a frame; false when no such control was drawn.
		/// </summary>
		public static bool Click(string text)
		{
			Control c = controls.FirstOrDefault(x => x.text == text && (x.kind == "Button" || x.kind == "Toggle"));
			if (c == null)
				return false;
			Click(c.rect.x + c.rect.width / 2, c.rect.y + c.rect.height / 2);
			Frame();
			return true;
		}

		internal static void LoadSceneAtEndOfFrame(string name)
		{
			pendingScene = name;
		}

		internal static void BuildScene(string name)
		{
			if (sceneBuilders.TryGetValue(name, out Action builder))
				builder();
		}

		static List<MonoBehaviour> Live()
		{
			return GameObject.all.ToArray().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
		}

		static void GuiPass()
		{
			drawing = new List<Control>();
			foreach (MonoBehaviour b in Live())
				if (b.isActiveAndEnabled)
				{
					GUI.BeginPass();
					Send(b, "OnGUI");
				}
			controls = drawing;
			clickAt = typeAt = null;
		}

		/// <summary>
		/// Runs the continuations posted before this frame's turn; those they post wait for the
		/// next frame.
		/// </summary>
		static void Pump()
		{
			(SendOrPostCallback callback, object state)[] items;
			lock (context.posted)
			{
				items = context.posted.ToArray();
				context.posted.Clear();
			}
			foreach (var item in items)
				item.callback(item.state);
		}

		/// <summary>
		/// Calls a message on a component as the engine does: found by name among its own and its
		/// base classes' methods, public or not; an exception is logged, not thrown.
		/// </summary>
		internal static void Send(MonoBehaviour b, string message, object value = null)
		{
			MethodInfo method = FindMessage(b.GetType(), message);
			if (method == null)
				return;
			try
			{
				method.Invoke(b, method.GetParameters().Length == 0 ? null : new[] { value });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		static MethodInfo FindMessage(Type type, string message)
		{
			if (messages.TryGetValue((type, message), out MethodInfo found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
			messages[(type, message)] = found;
			return found;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Routine r = new Routine { owner = owner, handle = new Coroutine(), startFrame = Time.frameCount };
			r.stack.Push(routine);
			routines.Add(r);
			Step(r);
			return r.handle;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Routine r in routines.Where(x => x.owner == (object) owner).ToArray())
			{
				r.handle.done = true;
				routines.Remove(r);
			}
		}

		static bool IsReady(Routine r)
		{
			if (r.startFrame == Time.frameCount)
				return false;
			if (r.waitingFor is Coroutine c)
				return c.done;
			return Time.realtimeSinceStartup >= r.resumeAt;
		}

		/// <summary>
		/// Runs a coroutine to its next wait: a yielded IEnumerator runs in place, null waits a
		/// frame, WaitForSecondsRealtime waits that time and a Coroutine waits for its end.
		/// </summary>
		static void Step(Routine r)
		{
			r.waitingFor = null;
			r.resumeAt = 0;
			while (r.stack.Count > 0)
			{
				IEnumerator top = r.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					r.stack.Clear();
					break;
				}
				if (!moved)
				{
					r.stack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested)
				{
					r.stack.Push(nested);
					continue;
				}
				if (current is WaitForSecondsRealtime wait)
					r.resumeAt = Time.realtimeSinceStartup + wait.seconds;
				else if (current is Coroutine c && !c.done)
					r.waitingFor = c;
				return;
			}
			r.handle.done = true;
			routines.Remove(r);
		}
	}
}
