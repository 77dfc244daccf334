/*
 * Drives the cheat panel through the GUI that Host records. The sample MonoBehaviours declare
 * members with the cheat attributes. The panel tests reset Host, build objects, run frames and
 * check Host.controls, the controls drawn in the latest frame, finding each control by its text.
 * The remaining tests call the member scanner, the string converter, the log entry and the object
 * finder directly.
 */
using System;
using System.Linq;
using TordeRel;
using TordeRel.CheatGui;
using UnityEngine;
using Xunit;
using Cursor = TordeRel.CheatGui.Cursor;

public class CheatTarget : MonoBehaviour
{
	public enum Speed { Slow, Fast }

	[CheatGuiDisplayable(true)]
	public int lives = 3;

	[CheatGuiDisplayable]
	public string Title { get { return "Bridge"; } }

	[CheatGuiInvokable]
	public int Score(int points, Speed speed)
	{
		return speed == Speed.Fast ? points * 2 : points;
	}

	[CheatGuiInvokable]
	public string Rank(int level)
	{
		return level > 0 ? "Pro" : null;
	}

	[CheatGuiInvokable]
	public void Fail()
	{
		throw new InvalidOperationException("cheat failed");
	}

	[CheatGuiCustomContent]
	Cursor DrawCustom(Cursor cursor, bool draw)
	{
		Rect row = cursor.Allocate(20);
		if (draw)
			GUI.Label(row, "custom row");
		return cursor;
	}
}

public class FilteredBase : MonoBehaviour
{
	[CheatGuiDisplayable(isInheritable: false)]
	public int notInherited;

	[CheatGuiDisplayable]
	public int inherited;
}

public class FilteredDerived : FilteredBase
{
	[CheatGuiInvokable(isCallableOnInactiveGameObject: false)]
	public void OnlyWhenActive() { }

	[CheatGuiDisplayable(isCallableOnInactiveGameObject: false)]
	public int AlsoOnlyWhenActive { get; set; }
}

public class CheatGuiTests
{
	/// <summary>
	/// Takes the first control whose text matches, then the first control of the given kind drawn
	/// after it, so the result depends on the panel's draw order. With no match the index is -1 and
	/// the search starts at the first control; First throws when nothing of that kind follows.
	/// </summary>
	static Host.Control After(string text, string kind)
	{
		var controls = Host.controls;
		int index = controls.FindIndex(c => c.text == text);
		return controls.Skip(index + 1).First(c => c.kind == kind);
	}

	static void TypeInto(Host.Control field, string text)
	{
		// Aims one unit inside the field's corner so the point falls within its rect, then runs a
		// frame before the next step.
		Host.Type(field.rect.x + 1, field.rect.y + 1, text);
		Host.Frame();
	}

	[Fact]
	public void ThePanelShowsSetsInvokesDrawsLogsAndCloses()
	{
		Host.Reset();
		var target = Inspector.Add<CheatTarget>(new GameObject("Player") { tag = "Cheatable" });
		var cheatGui = Inspector.Add<CheatGui>(new GameObject("CheatGui"), "{\"cheatableGameObjectTags\": [\"Cheatable\"]}");
		Debug.Log("hello from the game");

		cheatGui.enabled = true;
		Host.Frame();
		Assert.True(Host.Click("+ CheatTarget"));
		Host.Frame();

		Assert.Equal("3", After("lives", "Label").text);
		Assert.Equal("Bridge", After("Title", "Label").text);
		Assert.Contains(Host.controls, c => c.text == "custom row");
		Assert.Contains(Host.controls, c => c.kind == "Label" && c.text == "hello from the game");

		TypeInto(After("lives", "TextField"), "7");
		Assert.True(Host.Click("Set"));
		Assert.Equal(7, target.lives);

		TypeInto(After("points[int]", "TextField"), "5");
		Assert.True(Host.Click(">"));
		Assert.True(Host.Click("Score"));
		Host.Frame();
		Assert.Equal("Fast", After("speed[Speed]", "Label").text);
		// The '>' click moved speed from its default Slow to Fast, so Score(5, Fast) doubles the
		// points: 5 * 2 = 10.
		Assert.Equal("10", After("Returned(System.Int32): ", "Label").text);

		TypeInto(After("level[int]", "TextField"), "1");
		Assert.True(Host.Click("Rank"));
		Host.Frame();
		Assert.Equal("Pro", After("Returned(System.String): ", "Label").text);
		TypeInto(After("level[int]", "TextField"), "0");
		Assert.True(Host.Click("Rank"));
		Host.Frame();
		// Rank(0) returns null. The assertion expects the return type's row to be followed by an
		// empty label, with no Returned(...) row.
		Assert.Equal("", After("Returns: System.String", "Label").text);

		Assert.True(Host.Click("Fail"));
		Host.Frame();
		Assert.True(Host.Click("x"));
		Assert.False(cheatGui.enabled);
		Host.Frame();
		Assert.Empty(Host.controls);
	}

	[Fact]
	public void ScrollRefreshAndAlphaButtonsWork()
	{
		Host.Reset();
		var cheatGui = Inspector.Add<CheatGui>(new GameObject("CheatGui"), "{\"cheatableGameObjectTags\": [\"Cheatable\"]}");
		cheatGui.enabled = true;
		Host.Frame();
		Assert.DoesNotContain(Host.controls, c => c.text == "+ CheatTarget");

		Inspector.Add<CheatTarget>(new GameObject("Player") { tag = "Cheatable" });
		Assert.True(Host.Click("Refresh"));
		Host.Frame();
		Assert.Equal(11.5f, Host.controls.Single(c => c.text == "+ CheatTarget").rect.y);

		// Scrolling down moves the first row above the panel top, to a negative y; scrolling up
		// returns it exactly to where Refresh placed it.
		Assert.True(Host.Click("↓"));
		Host.Frame();
		Assert.True(Host.controls.Single(c => c.text == "+ CheatTarget").rect.y < 0);
		Assert.True(Host.Click("↑"));
		Host.Frame();
		Assert.Equal(11.5f, Host.controls.Single(c => c.text == "+ CheatTarget").rect.y);

		Assert.True(Host.Click("α"));
		Assert.True(CheatGui.labelStyle.normal.textColor.a < 1);
		// The style is static and shared across tests, so the second click restores alpha 1 for
		// whatever runs next.
		Assert.True(Host.Click("α"));
		Assert.Equal(1f, CheatGui.labelStyle.normal.textColor.a);
	}

	[Fact]
	public void MembersPassTheInheritanceAndInactiveObjectFilters()
	{
		Host.Reset();
		var go = new GameObject("Filtered");
		var component = go.AddComponent<FilteredDerived>();

		var active = CheatableComponent.TryConstruct(component, go);
		go.SetActive(false);
		var inactive = CheatableComponent.TryConstruct(component, go);

		// A base member marked isInheritable: false is left out of the derived component, so
		// notInherited never appears. Members marked isCallableOnInactiveGameObject: false are
		// dropped once the object is inactive, while inherited stays in both scans.
		Assert.Equal(new[] { "inherited" }, active.fields.Select(f => f.field.Name));
		Assert.Equal(new[] { "OnlyWhenActive" }, active.methods.Select(m => m.methodInfo.Name));
		Assert.Equal(new[] { "AlsoOnlyWhenActive" }, active.properties.Select(p => p.property.Name));
		Assert.Equal(new[] { "inherited" }, inactive.fields.Select(f => f.field.Name));
		Assert.Empty(inactive.methods);
		Assert.Empty(inactive.properties);
	}

	[Fact]
	public void StringObjectConverterParsesAndFormats()
	{
		Host.Reset();
		var bridge = new GameObject("Bridge");

		Assert.Equal(12, StringObjectConverter.ConvertString("12", typeof(int)));
		Assert.Equal(true, StringObjectConverter.ConvertString("TRUE", typeof(bool)));
		// "TRUE" gives true, so case is ignored. "yes" gives false rather than an error, unlike a
		// bad number, which throws.
		Assert.Equal(false, StringObjectConverter.ConvertString("yes", typeof(bool)));
		Assert.Equal(CheatTarget.Speed.Fast, StringObjectConverter.ConvertString("Fast", typeof(CheatTarget.Speed)));
		Assert.Same(bridge, StringObjectConverter.ConvertString("Bridge", typeof(GameObject)));
		Assert.Equal("text", StringObjectConverter.ConvertString("text", typeof(string)));
		Assert.Throws<FormatException>(() => StringObjectConverter.ConvertString("twelve", typeof(int)));

		// The float is widened to double before formatting, so the text shows the float's exact
		// binary value rather than 0.1.
		Assert.Equal("0.10000000149011612", StringObjectConverter.ConvertObject(0.1f));
		Assert.Equal("Bridge", StringObjectConverter.ConvertObject(bridge));
		Assert.Equal("Slow", StringObjectConverter.GetDefaultString(typeof(CheatTarget.Speed)));
		Assert.Equal("name", StringObjectConverter.GetDefaultString(typeof(GameObject)));
	}

	[Fact]
	public void CachedLogEntryTextDependsOnTheLogType()
	{
		string Text(LogType type)
		{
			var entry = new CachedLogEntry { logMessage = "m", stackTrace = "s", logMessageType = type };
			entry.BuildDisplay();
			return entry.cachedText;
		}

		Assert.Equal("m", Text(LogType.Log));
		Assert.Equal("Assert: m", Text(LogType.Assert));
		// Log and Assert give only the message or the type and message; warnings, errors and
		// exceptions append the stack trace after a newline and a tab.
		Assert.Equal("Warning: m\n\tStacktrace:s", Text(LogType.Warning));
		Assert.Equal("Error: m\n\tStacktrace:s", Text(LogType.Error));
		Assert.Equal("Exception: m\n\tStacktrace:s", Text(LogType.Exception));
	}

	[Fact]
	public void TheFinderFollowsTheActivityOfItsObjectsAndDropsDestroyedOnes()
	{
		Host.Reset();
		var sleeping = new GameObject("Sleeping") { tag = "Cheatable" };
		sleeping.SetActive(false);
		sleeping.AddComponent<CheatTarget>();
		var plain = new GameObject("Plain") { tag = "Cheatable" };
		var finder = new CheatableGameObjectFinder(new System.Collections.Generic.List<string> { "Cheatable" });

		// Sleeping has a cheatable component but is inactive, and Plain is active but has none, so
		// neither qualifies.
		Assert.Empty(finder.GetCheatableGameObjects());

		sleeping.SetActive(true);
		plain.AddComponent<CheatTarget>();

		// Sleeping is picked up once it is active. Plain stays out although it now carries a
		// CheatTarget, so an object already scanned without cheatable components is not scanned
		// again.
		Assert.Equal(new[] { sleeping }, finder.GetCheatableGameObjects().Select(x => x.gameObject));

		var filtered = new GameObject("Filtered") { tag = "Cheatable" };
		filtered.AddComponent<FilteredDerived>();
		Func<string[]> methods = () => finder.GetCheatableGameObjects().Where(x => x.gameObject == filtered)
			.SelectMany(x => x.cheatableComponents).SelectMany(x => x.methods).Select(x => x.methodInfo.Name).ToArray();
		Assert.Equal(new[] { "OnlyWhenActive" }, methods());
		filtered.SetActive(false);
		// Deactivating the object removes the active-only method on the next query, so member
		// lists follow the object's current activity.
		Assert.Empty(methods());

		UnityEngine.Object.Destroy(sleeping);
		// Destroying Sleeping leaves only Filtered. Filtered is still listed while inactive
		// because its inherited field qualifies on inactive objects.
		Assert.Equal(new[] { filtered }, finder.GetCheatableGameObjects().Select(x => x.gameObject));
	}
}
