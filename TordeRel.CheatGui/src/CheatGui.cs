/*
 * Draws a full-screen debug panel that lists the components reported by CheatableGameObjectFinder,
 * shows their fields and properties with in-place editing, offers buttons that invoke their
 * methods with typed arguments, runs custom drawing callbacks and shows the captured Unity log.
 * The panel starts hidden. While it is enabled, each OnGUI call first measures every component
 * through the Get...Height methods to size the scroll view, then draws them with the Draw...
 * methods, each moving a Cursor down the page, so both passes must add the same spacings in the
 * same order. Fold-out state is kept in a dictionary, and the static GUI styles are rebuilt by
 * UpdateStyling when the screen size or transparency changes. A column of buttons on the right
 * closes the panel, scrolls, toggles transparency and rescans for components.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TordeRel.CheatGui
{
	/// <summary>
	/// On mobile devices with retina displays GUIStyle.CalcSize forces a too big font to be used.
	/// This is because CalcSize uses Screen.dpi. We need to calculate the desired font size ourselves
	/// in relation to Screen.dpi.
	/// </summary>
	public class CheatGui : SingletonMonoBehaviour<CheatGui>
	{
		/// <summary>
		/// Base row height of 20 units times ScaleFactor; at 235 dpi the factor is 2, giving 40,
		/// and buttonHeight becomes 60.
		/// </summary>
		public static float lineHeight // of all children
		{
			get { return 20 * ScaleFactor; }
		}

		public static float buttonHeight // of all children
		{
			get { return lineHeight * 1.5f; }
		}

		/// <summary>
		/// Font sizes are rounded up, so a scale of 1.3 gives ceil(19.5) = 20 for headers and
		/// ceil(15.6) = 16 for labels.
		/// </summary>
		private int HEADER_FONT_SIZE
		{
			get { return Mathf.CeilToInt(15 * ScaleFactor); }
		}

		private int LABEL_FONT_SIZE
		{
			get { return Mathf.CeilToInt(12 * ScaleFactor); }
		}

		private int LOG_FONT_SIZE
		{
			get { return Mathf.CeilToInt(12 * ScaleFactor); }
		}

		private int TEXTINPUT_FONT_SIZE
		{
			get { return Mathf.CeilToInt(12 * ScaleFactor); }
		}

		public static float boxSpacing
		{
			get { return 3 * ScaleFactor; }
		}

		private int argumentTextFieldSpacing
		{
			get { return Mathf.CeilToInt(3 * ScaleFactor); }
		}

		private float nextEnumValueButtonWidth
		{
			get { return 2 * lineHeight; }
		}

		private float SPACE_INBETWEEN_METHODS
		{
			get { return boxSpacing; }
		}

		/// <summary>
		/// Half of a row plus box spacing: at scale 1 this is (20 + 3) / 2 = 11.5 units above the
		/// first component and below each one.
		/// </summary>
		private float SPACE_INBETWEEN_COMPONENTS
		{
			get { return (lineHeight + boxSpacing) / 2; }
		}

		private float SPACE_INBETWEEN_GAMEOBJECTS
		{
			get { return lineHeight; }
		}

		private float HEADERHEIGHT
		{
			get { return lineHeight + boxSpacing; }
		}

		public float mouseWheelFactor = 10;
		public float dragFactor = 1;
		[Tooltip("If true the log is visible.\nIf false the log is still being captured but not currently shown.")]
		public bool showLog = true;
		Vector2 scrollPosition;

		/// <summary>
		/// Passed to every CheatableGameObjectFinder this class builds, so edits take effect at the
		/// next rescan.
		/// </summary>
		public List<string> cheatableGameObjectTags;
		int width;
		int height;
		/// <summary>
		/// 1 means opaque; the α toggle switches it between 1 and 0.3, and UpdateStyling derives
		/// background and text transparency from it.
		/// </summary>
		float alpha = 1.0f;
		internal CheatableGameObjectFinder cheatableGameObjectFinder;
		/// <summary>
		/// Keyed by game object name plus component type, so two objects with the same name and
		/// component type share one fold state.
		/// </summary>
		Dictionary<string, bool> foldedOutComponents = new Dictionary<string, bool>();

		/// <summary>
		/// Filled by SniffUnityDebugLog from Awake onward, including while the panel is hidden;
		/// entries are only appended here.
		/// </summary>
		List<CachedLogEntry> _log;
		public List<CachedLogEntry> Log { get { return _log; } }
		public static GUIStyle labelStyle;
		GUIStyle _background;
		GUIStyle _componentBackground;

		public static GUIStyle argumentTextInputStyle;
		public static GUIStyle buttonStyle;
		public static GUIStyle toggleStyle;
		public static GUIStyle logStyle;
		public static GUIStyle methodNameStyle;
		public static GUIStyle returnValueStyle;
		public static GUIStyle returnValueHeaderStyle;
		public static GUIStyle argumentsHeaderStyle;
		public static GUIStyle propertyHeaderStyle;
		public static GUIStyle propertyStyle;

		GUIContent content = new GUIContent();

		protected override void Awake()
		{
			base.Awake();

			// 500 is only the starting capacity; the list grows past it.
			_log = new List<CachedLogEntry>(500);
			InitializeLogging();

			// Replaced by a fresh finder on every rescan in FindCheatableComponents.
			cheatableGameObjectFinder = new CheatableGameObjectFinder(cheatableGameObjectTags);

			// The panel starts hidden; OnEnable rescans components each time it is shown.
			enabled = false;

			Debug.Log("Quality Setting: " + QualitySettings.names[QualitySettings.GetQualityLevel()]);

			// Unsubscribed in OnDestroy together with the log hook.
			SceneManager.sceneLoaded += SceneManager_sceneLoaded;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
			LogHook.OnUnityLog -= SniffUnityDebugLog;
		}

		/// <summary>
		/// After a scene load the component list is rebuilt and the panel is hidden.
		/// </summary>
		void SceneManager_sceneLoaded(Scene arg0, LoadSceneMode arg1)
		{
			// Update cheatable components (take care of destroyed objects)
			FindCheatableComponents();
			enabled = false;
		}

		void UpdateScreenDimensions()
		{
			width = Screen.width;
			height = Screen.height;
			UpdateStyling();
		}

		void OnEnable()
		{
			FindCheatableComponents();
		}

		/// <summary>
		/// Builds a new finder from the current tags and flattens the components of all found
		/// objects into one array sorted by type name, which fixes the order in which they are
		/// measured and drawn.
		/// </summary>
		void FindCheatableComponents()
		{
			cheatableGameObjectFinder = new CheatableGameObjectFinder(cheatableGameObjectTags);
			
			_cheatableComponents = cheatableGameObjectFinder.GetCheatableGameObjects()
				.SelectMany(x => x.cheatableComponents)
				.OrderBy(x => x.type.Name)
				.ToArray();
		}

		private CheatableComponent[] _cheatableComponents;

		/// <summary>
		/// OnGUI only runs while the behaviour is enabled, so the cleared array is never drawn;
		/// OnEnable fills it again.
		/// </summary>
		void OnDisable()
		{
			_cheatableComponents = null;
		}

		void InitializeLogging()
		{
			LogHook.OnUnityLog += SniffUnityDebugLog;
			// The frame count is prefixed so the first log line shows when capture began.
			SniffUnityDebugLog( Time.frameCount + " Registered CheatGui log callback.", "", LogType.Log );
		}

		private bool initialized;

		/// <summary>
		/// Styling is built lazily here because GUI.skin is only usable during OnGUI; every later
		/// restyle also starts from inside this method.
		/// </summary>
		void OnGUI()
		{
			if (!initialized)
			{
				UpdateStyling();
				initialized = true;
			}

			if (Screen.width != width || Screen.height != height)
				UpdateScreenDimensions();

			_ShowGui(_cheatableComponents);

			// OPTIONS

			float buttonWidth = OptionsButtonWidth();
			// Option buttons are 10% of the screen in each direction; on a 1000-high screen
			// buttonHeight is 100 and the offset 102, so "x" sits at y 0, α at 122, ↑ at 264, ↓ at
			// 366 and Refresh at 570.
			float buttonHeight = (Screen.height * 0.1f);
			float buttonHeightOffset = buttonHeight + 2;

			if (GUI.Button(new Rect(Screen.width - buttonWidth, 0, buttonWidth, buttonHeight), "x", buttonStyle))
				enabled = false;

			if (GUI.Button(new Rect(Screen.width - buttonWidth, 40 + (2 * buttonHeightOffset) + 20, buttonWidth, buttonHeight), "↑", buttonStyle))
				ScrollToTop();

			if (GUI.Button(new Rect(Screen.width - buttonWidth, 40 + (3 * buttonHeightOffset) + 20, buttonWidth, buttonHeight), "↓", buttonStyle))
				ScrollToBottom();

			if (GUI.Button(new Rect(Screen.width - buttonWidth, 40 + (5 * buttonHeightOffset) + 20, buttonWidth, buttonHeight), "Refresh", buttonStyle))
				FindCheatableComponents();

			DrawAlphaButtons(buttonWidth, buttonHeight, buttonHeightOffset);
		}

		/// <summary>
		/// Ratio of screen height to 1024, e.g. 0.75 on a 768-high screen.
		/// </summary>
		private static float GetXFactor()
		{
			return Screen.height / 1024f;
		}

		void DrawAlphaButtons(float buttonWidth, float buttonHeight, float buttonHeightOffset)
		{
			// The toggle is shown as on whenever alpha differs from 1; only a change of the toggle
			// state restyles, so unchanged frames keep the existing textures.
			bool isOn = alpha != 1;

			bool toggleAlpha = GUI.Toggle(new Rect(Screen.width - buttonWidth, 1 * buttonHeightOffset + 20, buttonWidth, buttonHeight), isOn, "α", buttonStyle);

			if (isOn != toggleAlpha)
			{
				if (toggleAlpha == true)
				{
					alpha = 0.3f;
				}
				else
				{
					alpha = 1;
				}

				UpdateStyling();
			}
		}

		private float OptionsButtonWidth()
		{
			return (Screen.width * 0.1f);
		}

		void UpdateStyling()
		{
			// Text fades less than the background: for alpha 0.3, xFactor is 3.33, xExpectedResult
			// is (2.33 / 4) + 1 = 1.58 and fixedAlpha is 0.63; for alpha 1 it stays 1, and alpha 0
			// leaves it 0.
			var fixedAlpha = 0f;

			if (alpha > 0)
			{
				var xFactor = 1.0f / alpha;
				var xExpectedResult = (xFactor - 1) / 4 + 1;
				 
				fixedAlpha = 1.0f / xExpectedResult;
			}

			// The textures of the previous styling are released before new ones are made.
			if (_background != null)
			{
				// _background is null only before the first styling; these are the three textures
				// made by _CreateMonoColorTexture in the previous call.
				Destroy(_background.normal.background);
				Destroy(_componentBackground.normal.background);
				Destroy(methodNameStyle.normal.background);
			}

			labelStyle = new GUIStyle(GUI.skin.GetStyle("Label"));
			labelStyle.fontSize = LABEL_FONT_SIZE;
			labelStyle.normal.textColor = new Color(0.1f, 0.1f, 0.1f, fixedAlpha);

			// GetStyle returns the skin's own style rather than a copy, so this font size also
			// applies to other Box drawing with the same skin.
			var boxStyle = GUI.skin.GetStyle("Box");
			boxStyle.fontSize = LABEL_FONT_SIZE;

			_background = new GUIStyle(boxStyle);
			_background.alignment = TextAnchor.UpperLeft;
			_background.fontSize = HEADER_FONT_SIZE;
			_background.normal.textColor = new Color(0.8f, 0.8f, 0.8f, fixedAlpha);

			_background.normal.background = _CreateMonoColorTexture(new Color(0.2f, 0.2f, 0.2f, alpha));

			_componentBackground = new GUIStyle(boxStyle);
			_componentBackground.alignment = TextAnchor.UpperLeft;
			_componentBackground.fontSize = HEADER_FONT_SIZE;
			_componentBackground.normal.textColor = new Color(0.1f, 0.1f, 0.1f, fixedAlpha);

			_componentBackground.normal.background = _CreateMonoColorTexture(new Color(0.5f, 0.5f, 0.5f, alpha));

			logStyle = new GUIStyle(GUI.skin.GetStyle("Label"));
			logStyle.fontSize = LOG_FONT_SIZE;
			logStyle.normal.textColor = new Color(0.7f, 0.7f, 0.7f, fixedAlpha);
			logStyle.wordWrap = false;

			argumentTextInputStyle = new GUIStyle(GUI.skin.GetStyle("TextField"));
			argumentTextInputStyle.fontSize = TEXTINPUT_FONT_SIZE;
			labelStyle.wordWrap = argumentTextInputStyle.wordWrap = false;

			buttonStyle = new GUIStyle(GUI.skin.GetStyle("Button"));
			buttonStyle.fontSize = LABEL_FONT_SIZE;
			buttonStyle.normal.textColor = new Color(0.7f, 0.7f, 0.7f, fixedAlpha);
			buttonStyle.active.textColor = new Color(1f, 1f, 1f, fixedAlpha);

			toggleStyle = new GUIStyle(GUI.skin.GetStyle("Toggle"));
			toggleStyle.fontSize = LABEL_FONT_SIZE;
			toggleStyle.normal.textColor = new Color(0.1f, 0.1f, 0.1f, fixedAlpha);
			toggleStyle.active.textColor = new Color(0.1f, 0.1f, 0.1f, fixedAlpha);
			toggleStyle.onNormal.textColor = new Color(0.1f, 0.1f, 0.1f, fixedAlpha);
			toggleStyle.onActive.textColor = new Color(0.1f, 0.1f, 0.1f, fixedAlpha);

			methodNameStyle = new GUIStyle(boxStyle);
			methodNameStyle.normal.background = _CreateMonoColorTexture(new Color(0.2f, 0.2f, 0.2f, alpha));
			methodNameStyle.normal.textColor = new Color(0.7f, 0.7f, 0.7f, fixedAlpha);

			argumentsHeaderStyle = new GUIStyle(labelStyle);
			argumentsHeaderStyle.normal.textColor = new Color(0.1f, 0.1f, 0.1f, fixedAlpha);


			returnValueHeaderStyle = new GUIStyle();
			returnValueHeaderStyle.alignment = (TextAnchor.LowerRight);
			returnValueHeaderStyle.normal.textColor = new Color(0.1f, 0.1f, 0.1f, fixedAlpha);
			returnValueStyle = new GUIStyle();
			returnValueStyle.alignment = (TextAnchor.LowerRight);
			returnValueStyle.normal.textColor = new Color(0.1f, 0.1f, 0.1f, fixedAlpha);

			propertyHeaderStyle = new GUIStyle();
			propertyHeaderStyle.alignment = (TextAnchor.UpperLeft);
			propertyHeaderStyle.normal.textColor = new Color(0.1f, 0.1f, 0.1f, fixedAlpha);
			propertyHeaderStyle.fontSize = LABEL_FONT_SIZE;
			propertyHeaderStyle.clipping = TextClipping.Clip;

			propertyStyle = new GUIStyle();
			propertyStyle.alignment = TextAnchor.UpperLeft;
			propertyStyle.normal.textColor = new Color(0.1f, 0.1f, 0.1f, fixedAlpha);
			propertyStyle.fontSize = LABEL_FONT_SIZE;

		}

		/// <summary>
		/// The display text is left null so it is built on first use by GetLogSize or DrawLog
		/// rather than while logging.
		/// </summary>
		void SniffUnityDebugLog(string logMessage, string stackTrace, LogType logMessageType)
		{
			var e = new CachedLogEntry();
			e.logMessage = logMessage;
			e.stackTrace = stackTrace;
			e.logMessageType = logMessageType;
			e.cachedText = null;
			e.cachedHeight = 0;
			_log.Add(e);
		}

		/// <summary>
		/// The outer rect is the screen minus the option column; the inner rect is at least as wide
		/// and as tall as GetContentSize measured, which lets long log lines scroll sideways.
		/// </summary>
		void _ShowGui(CheatableComponent[] components)
		{
			GUI.depth = 0;

			Vector2 contentSize = GetContentSize();
			Rect outer = new Rect(0, 0, GetComponentsWidth(), Screen.height);
			Rect inner = new Rect(0, 0, Mathf.Max(GetComponentsWidth(), contentSize.x), contentSize.y);

			// Scroll View containing all cheatable components

			scrollPosition = GUI.BeginScrollView(outer, scrollPosition, inner, false, false);
			// An oversized box so the dark background covers the whole scroll area whatever the
			// content size.
			GUI.Box(new Rect(0, 0, 10000000, 10000000), GUIContent.none, _background);

			Cursor cursor = new Cursor();
			cursor.y = 0;
			cursor.x = 0;
			// Leaves 15 units free at the right edge of the component column.
			cursor.width = GetComponentsWidth() - 15;

			cursor.Indent(3);

			cursor.Allocate(SPACE_INBETWEEN_COMPONENTS);

			foreach (CheatableComponent component in components)
			{
				cursor = DrawComponent(cursor, component);
			}

			cursor.Allocate(boxSpacing);
			cursor = DrawLog(cursor);
			cursor.Allocate(lineHeight);

			GUI.EndScrollView();			
		}

		float GetComponentsWidth()
		{
			return Screen.width - OptionsButtonWidth();
		}

		/// <summary>
		/// Must match what _ShowGui draws, since it sets the scroll range and the target of
		/// ScrollToBottom.
		/// </summary>
		Vector2 GetContentSize()
		{
			float componentHeight = GetComponentsHeight(_cheatableComponents);
			Vector2 logSize = GetLogSize();

			return new Vector2(Mathf.Max(GetComponentsWidth(), logSize.x), componentHeight + logSize.y);
		}

		/// <summary>
		/// Adds the same leading SPACE_INBETWEEN_COMPONENTS and trailing boxSpacing that _ShowGui
		/// allocates around the component loop.
		/// </summary>
		float GetComponentsHeight(CheatableComponent[] components)
		{
			float computedContentHeight = 0;
			computedContentHeight += SPACE_INBETWEEN_COMPONENTS;
			foreach (CheatableComponent component in components)
			{
				computedContentHeight += GetComponentHeight(component);
			}

			computedContentHeight += boxSpacing;
			return computedContentHeight;
		}

		Vector2 GetLogSize()
		{
			// The header is counted as DrawLog allocates it; the lines only while the log is shown.
			Vector2 result = new Vector2(0, _componentBackground.CalcHeight(GUIContent.none, 1));

			for (int i = 0; showLog && i < _log.Count; i++)
			{
				CachedLogEntry entry = _log[i];

				// May get cleared to save memory.
				if (entry.cachedText == null)
					entry.BuildDisplay();
				content.text = entry.cachedText;

				Vector2 size = logStyle.CalcSize(content);
				result.x = Mathf.Max(result.x, size.x);
				result.y += size.y;
			}

			// Matches the lineHeight _ShowGui allocates after DrawLog.
			result.y += lineHeight;

			return result;
		}

		/// <summary>
		/// Mirrors DrawComponent step by step: header, then, only when folded out, fields,
		/// properties, the gap before methods, methods and custom content, then the separator.
		/// </summary>
		private float GetComponentHeight(CheatableComponent component)
		{
			float computedComponentHeight = 0;

			string headerKey = component.component.gameObject.name + "." + component.type.ToString();

			bool isFoldedOut = false;
			// Stores false for components seen for the first time, so they start folded in and
			// DrawComponent finds the key.
			if (!foldedOutComponents.TryGetValue(headerKey, out isFoldedOut))
				foldedOutComponents[headerKey] = isFoldedOut;

			// Header
			computedComponentHeight += GetHeaderHeight(component);

			if (isFoldedOut)
			{
				foreach (DisplayableField displayableField in component.fields)
				{
					computedComponentHeight += GetFieldHeight(component, displayableField);
				}

				foreach (DisplayableProperty displayableProperty in component.properties)
				{
					computedComponentHeight += GetPropertyHeight(component, displayableProperty);
				}

				if (component.fields.Count > 0 || component.properties.Count > 0)
				{
					// for spacing between properties and methods
					computedComponentHeight += SPACE_INBETWEEN_METHODS;
				}

				foreach (InvokableMethod method in component.methods)
				{
					computedComponentHeight += GetMethodHeight(component, method);
				}

				foreach (CustomContent customContent in component.customContents)
				{
					computedComponentHeight += GetCustomContentHeight(component, customContent);
				}
			}

			computedComponentHeight += SPACE_INBETWEEN_COMPONENTS;

			return computedComponentHeight;
		}
		
		/// <summary>
		/// The fold state read here is the one DrawHeader stored on an earlier frame; a click on
		/// the header changes what is drawn from the next frame on.
		/// </summary>
		Cursor DrawComponent(Cursor cursor, CheatableComponent component)
		{
			string headerKey = component.component.gameObject.name + "." + component.type.ToString();
			
			bool isFoldedOut = false;
			if (!foldedOutComponents.TryGetValue(headerKey, out isFoldedOut))
				foldedOutComponents[headerKey] = isFoldedOut;

			// Header
			cursor = DrawHeader(cursor, component, headerKey, isFoldedOut);
						
			// Fields
			if (isFoldedOut)
			{
				float sideSpacing = 5;

				// cachedBottom is the cursor y this component ended at on the previous frame, so
				// the grey box spans the body drawn then.
				GUI.Box(cursor.Background(component.cachedBottom), GUIContent.none, _componentBackground);
				// The body is indented by 5 units and narrowed to match; both are undone after the
				// body so later components are not shifted.
				cursor.width -= sideSpacing;
				cursor.Indent(Mathf.CeilToInt(sideSpacing));

				foreach (DisplayableField displayableField in component.fields)
				{
					cursor = DrawField(cursor, component, displayableField);
				}

				foreach (DisplayableProperty displayableProperty in component.properties)
				{
					cursor = DrawProperty(cursor, component, displayableProperty);
				}

				if (component.fields.Count > 0 || component.properties.Count > 0)
				{
					cursor.Allocate(SPACE_INBETWEEN_METHODS);
				}

				foreach (InvokableMethod method in component.methods)
				{
					cursor = DrawMethod(cursor, component, method);
				}

				foreach (CustomContent customContent in component.customContents)
				{
					bool drawCustomContent = true;
					// true tells the callback to draw; GetCustomContentHeight passes false for the
					// measuring pass.
					var arguments = new object[] { cursor, drawCustomContent };

					cursor = CallCustomContentFunction(component.component, customContent, arguments);
				}

				cursor.Indent(-Mathf.CeilToInt(sideSpacing));
				cursor.width += sideSpacing;
			}

			// Kept for the next frame's background box in this method.
			component.cachedBottom = cursor.y;

			// Separator
			cursor.Allocate(SPACE_INBETWEEN_COMPONENTS);

			return cursor;
		}

		/// <summary>
		/// Callbacks with fewer than two parameters get only the cursor; others get the cursor and
		/// the draw flag, and the returned cursor replaces the caller's.
		/// </summary>
		private Cursor CallCustomContentFunction(Component component, CustomContent customContent, object[] arguments)
		{
			MethodInfo mi = customContent.methodInfo;
			if (mi.GetParameters().Length < 2)
				return (Cursor)mi.Invoke(component, new object[] { arguments[0] });

			return (Cursor)mi.Invoke(component, arguments);
		}

		/// <summary>
		/// Depends only on the style, so a header has the same height for every component.
		/// </summary>
		private float GetHeaderHeight(CheatableComponent component)
		{
			return _componentBackground.CalcHeight(GUIContent.none, 1);
		}

		/// <summary>
		/// The toggle result is written straight back into the fold dictionary under the key built
		/// by DrawComponent.
		/// </summary>
		Cursor DrawHeader(Cursor cursor, CheatableComponent component, string key, bool isFoldedOut)
		{
			string text = (isFoldedOut) ? " - " : "+ ";
			content.text = text + component.type.ToString();

			foldedOutComponents[key] = GUI.Toggle(cursor.Allocate(_componentBackground, null), isFoldedOut, content, _componentBackground);

			return cursor;
		}
		
		/// <summary>
		/// Also refreshes returnValueOfLastCall and widens cachedMaxPropertyWidth for the member
		/// name; since this height pass runs before drawing in the same OnGUI, DrawField already
		/// sees the widest name, and the width never shrinks.
		/// </summary>
		float GetFieldHeight(CheatableComponent component, DisplayableField field)
		{
			var value = field.field.GetValue(component.component);
			field.returnValueOfLastCall = value != null ? StringObjectConverter.ConvertObject(value) : "";
			var valueString = " = " + (StringObjectConverter.ConvertObject(field.returnValueOfLastCall));

			{
				var memberName = field.field.Name;
				var memberNameWidth = (int) Math.Ceiling(propertyHeaderStyle.CalcSize(new GUIContent(memberName)).x);
				if (component.cachedMaxPropertyWidth < memberNameWidth)
					component.cachedMaxPropertyWidth = memberNameWidth;
			}

			// Each newline adds a row of lineHeight - 3: a value with two newlines at scale 1
			// takes 3 × 17 = 51 units.
			int lineCount = valueString.Count(c => c == '\n') + 1;
			return (lineHeight - 3) * lineCount;
		}

		/// <summary>
		/// Same measurement as GetFieldHeight, reading the value through the getter, which may be
		/// non-public.
		/// </summary>
		float GetPropertyHeight(CheatableComponent component, DisplayableProperty property)
		{
			var value = property.property.GetGetMethod(true).Invoke(component.component, new object[]{});
			property.returnValueOfLastCall = value != null ? StringObjectConverter.ConvertObject(value) : "";
			var valueString = " = " + (StringObjectConverter.ConvertObject(property.returnValueOfLastCall));

			{
				var memberName = property.property.Name;
				var memberNameWidth = (int)Math.Ceiling(propertyHeaderStyle.CalcSize(new GUIContent(memberName)).x);
				if (component.cachedMaxPropertyWidth < memberNameWidth)
					component.cachedMaxPropertyWidth = memberNameWidth;
			}

			int lineCount = valueString.Count(c => c == '\n') + 1;
			return (lineHeight - 3) * lineCount;
		}

		/// <summary>
		/// Lays a row out in equal slots of the name width: with a 400-wide row and widest name 80,
		/// the name takes 0–80, the value 90–170 and, if writable, the input 180–260 and the Set
		/// button 270–350.
		/// </summary>
		Cursor DrawField(Cursor cursor, CheatableComponent component, DisplayableField field)
		{
			var value = field.field.GetValue(component.component);
			field.returnValueOfLastCall = value != null ? StringObjectConverter.ConvertObject(value) : "";

			Type fieldType = field.field.FieldType;
			bool isWritable = field.attribute.isWritable;

			var valueString = field.returnValueOfLastCall;
			var memberName = field.field.Name;

			var lineCount = valueString.Count(c => c == '\n') + 1;
			Rect rect = cursor.Allocate((lineHeight - 3) * lineCount);
			// The name column is capped at three quarters of the row.
			var width = Mathf.Min(component.cachedMaxPropertyWidth, rect.width * 3 / 4);

			GUI.Label(new Rect(rect.xMin, rect.yMin, width, rect.height), memberName, propertyHeaderStyle);

			rect.x += (width + 10);
			rect.width = width;

			// Booleans get a toggle instead of text; the value reads as checked only when the
			// converted text equals bool.TrueString, and the field is written only when the toggle
			// changes and writing is allowed.
			if (fieldType == typeof(bool))
			{
				GUI.enabled = isWritable;
				bool boolValueOfLastCall = (valueString == bool.TrueString);
				// The toggle is drawn 3 units higher and the rect is restored right after.
				rect.y -= 3;
				bool newValue = GUI.Toggle(rect, boolValueOfLastCall, "", toggleStyle);
				rect.y += 3;
				if (isWritable && boolValueOfLastCall != newValue)
				{
					field.field.SetValue(component.component, newValue);
				}
				// GUI.enabled is reset so controls drawn after a read-only toggle stay usable.
				GUI.enabled = true;

				return cursor;
			}

			GUI.Label(rect, valueString, propertyStyle);

			// Strings get a multi-line TextArea, other types a TextField; the typed text is kept
			// in writeValue across frames and converted to the field type only when Set is
			// pressed.
			if (isWritable)
			{
				rect.x += (width + 10);

				if (fieldType == typeof(string))
				{
					field.writeValue = GUI.TextArea(rect, field.writeValue, argumentTextInputStyle);
				}
				else
				{
					field.writeValue = GUI.TextField(rect, field.writeValue, argumentTextInputStyle);
				}

				rect.x += (width + 10);
				if (GUI.Button(rect, "Set"))
				{
					var typedArgument = StringObjectConverter.ConvertString(field.writeValue, fieldType);
					field.field.SetValue(component.component, typedArgument);
				}
			}

			return cursor;
		}

		/// <summary>
		/// Same layout and editing as DrawField, but a property is writable only if its attribute
		/// allows it and it has a setter, public or not.
		/// </summary>
		Cursor DrawProperty(Cursor cursor, CheatableComponent component, DisplayableProperty property)
		{
			var value = property.property.GetGetMethod(true).Invoke(component.component, new object[] { });
			property.returnValueOfLastCall = value != null ? StringObjectConverter.ConvertObject(value) : "";

			Type propertyType = property.property.PropertyType;
			var propertySetMethod = property.property.GetSetMethod(true);
			var hasPropertySetter = propertySetMethod != null;
			bool isWritable = property.attribute.isWritable && hasPropertySetter;
			
			var valueString = property.returnValueOfLastCall;
			var memberName = property.property.Name;

			var lineCount = valueString.Count(c => c == '\n') + 1;
			Rect rect = cursor.Allocate((lineHeight - 3) * lineCount);
			var width = Mathf.Min(component.cachedMaxPropertyWidth, rect.width * 3 / 4);

			GUI.Label(new Rect(rect.xMin, rect.yMin, width, rect.height), memberName, propertyHeaderStyle);

			rect.x += (width + 10);
			rect.width = width;

			if (propertyType == typeof(bool))
			{
				GUI.enabled = isWritable;
				bool boolValueOfLastCall = (valueString == bool.TrueString);
				rect.y -= 3;
				bool newValue = GUI.Toggle(rect, boolValueOfLastCall, "", toggleStyle);
				rect.y += 3;
				if (isWritable && boolValueOfLastCall != newValue)
				{
					propertySetMethod.Invoke(component.component, new object[] { newValue });
				}
				GUI.enabled = true;

				return cursor;
			}

			GUI.Label(rect, valueString, propertyStyle);

			if (isWritable)
			{
				rect.x += (width + 10);

				if (propertyType == typeof(string))
				{
					property.writeValue = GUI.TextArea(rect, property.writeValue, argumentTextInputStyle);
				}
				else
				{
					property.writeValue = GUI.TextField(rect, property.writeValue, argumentTextInputStyle);
				}

				rect.x += (width + 10);
				if (GUI.Button(rect, "Set"))
				{
					var typedArgument = StringObjectConverter.ConvertString(property.writeValue, propertyType);
					propertySetMethod.Invoke(component.component, new [] { typedArgument });
				}
			}

			return cursor;
		}

		/// <summary>
		/// Must match DrawMethod: button, a gap, one row per argument, the result row for non-void
		/// methods and a closing gap when there are arguments or a result.
		/// </summary>
		float GetMethodHeight(CheatableComponent component, InvokableMethod method)
		{
			float computedMethodHeight = 0;

			// Button
			computedMethodHeight += buttonHeight;

			// for spacing between button and rowlist
			computedMethodHeight += SPACE_INBETWEEN_METHODS;

			foreach (InvokableMethodArgument argument in method.arguments)
			{
				computedMethodHeight += lineHeight;
			}

			if (method.returnType != typeof (void))
			{
				computedMethodHeight += returnValueStyle.CalcHeight(GUIContent.none, 1);
			}

			// For spacing between rowlist and button under
			if (method.arguments.Count > 0 || method.returnType != typeof (void))
			{
				computedMethodHeight += SPACE_INBETWEEN_METHODS;
			}

			return computedMethodHeight;
		}

		/// <summary>
		/// Runs the callback with a new Cursor and the draw flag false, and takes the y it returns
		/// as the content height, so the callback must advance the cursor the same way whether or
		/// not it draws.
		/// </summary>
		private float GetCustomContentHeight(CheatableComponent component, CustomContent customContent)
		{
			var drawCustomContent = false;
			var arguments = new object[] { new Cursor(), drawCustomContent };

			return CallCustomContentFunction(component.component, customContent, arguments).y;
		}

		/// <summary>
		/// Draws the invoke button, one input row per argument and, for non-void methods, the last
		/// returned value.
		/// </summary>
		Cursor DrawMethod(Cursor cursor, CheatableComponent component, InvokableMethod method)
		{
			content.text = method.methodInfo.Name;
			// A name wider than the column is aligned right so its end stays visible.
			if (buttonStyle.CalcSize(content).x > cursor.width)
			{
				buttonStyle.alignment = TextAnchor.MiddleRight;
			}
			else
			{
				buttonStyle.alignment = TextAnchor.MiddleCenter;
			}

			if (GUI.Button(cursor.Allocate(buttonHeight), content, buttonStyle))
			{
				// The returned value is stored as text and shown from the next frames on; a null
				// result is stored as "".
				var returnValue = method.methodInfo.Invoke(component.component, method.Arguments);
				if (method.returnType != typeof(void))
				{
					method.returnValueOfLastCall = returnValue != null ? StringObjectConverter.ConvertObject(returnValue) : "";
				}
			}

			cursor.Allocate(SPACE_INBETWEEN_METHODS);

			{
				foreach (InvokableMethodArgument argument in method.arguments)
				{
					// Label width is the text width rounded up plus the argument spacing.
					Func<string, int> computeArgumentNameLabelWidth = text =>
						Mathf.CeilToInt(labelStyle.CalcSize(new GUIContent(text)).x) + argumentTextFieldSpacing;

					var text = argument.argumentName + "[" + GetBeautifiedTypeName(argument.argumentType) + ']';

					var rect = cursor.Allocate(lineHeight);
					var availableWidth = rect.width;

					var computedArgumentNameLabelWidth = computeArgumentNameLabelWidth(text);
					// Trims the label one character at a time until it fits in 75% of the row,
					// leaving at least a quarter for the input.
					while (computedArgumentNameLabelWidth > 0.75f * availableWidth)
					{
						text = text.Substring(0, text.Length - 1);
						computedArgumentNameLabelWidth = computeArgumentNameLabelWidth(text);
					}

					GUI.Label(new Rect(rect.xMin, rect.yMin, computedArgumentNameLabelWidth, rect.height), text,
						labelStyle);

					if (argument.argumentType.IsEnum)
					{
						DrawEnumArgument(argument, rect, computedArgumentNameLabelWidth);
					}
					else if (argument.argumentType == typeof(bool))
					{
						DrawBoolArgument(argument, rect, computedArgumentNameLabelWidth);
					}
					else
					{
						DrawArgument(argument, rect, computedArgumentNameLabelWidth);
					}
				}
			}

			// Result
			if (method.returnType != typeof (void))
			{
				// An empty string shows only the declared return type, e.g. before the first call.
				var returnValueString = StringObjectConverter.ConvertObject(method.returnValueOfLastCall);
				if (returnValueString == "")
				{
					content.text = "Returns: " + (method.returnType);
				}
				else
				{
					content.text = "Returned(" + (method.returnType) + "): ";
				}

				float labelWidth = returnValueStyle.CalcSize(content).x;

				var rect2 = cursor.Allocate(returnValueStyle, null);
				GUI.Label(new Rect(rect2.xMin, rect2.yMin, labelWidth, rect2.height), content, returnValueHeaderStyle);
				GUI.Label(new Rect(rect2.xMin + labelWidth, rect2.yMin, rect2.width - labelWidth, rect2.height),
					returnValueString, returnValueStyle);
			}

			if (method.arguments.Count > 0 || method.returnType != typeof (void))
			{
				cursor.Allocate(SPACE_INBETWEEN_METHODS);
			}

			return cursor;
		}

		/// <summary>
		/// The text field fills the row to the right of the label; the raw string is kept on the
		/// argument.
		/// </summary>
		void DrawArgument(InvokableMethodArgument argument, Rect rect, int computedLabelWidth)
		{
			argument.argumentString = GUI.TextField(new Rect(
				rect.xMin + computedLabelWidth,
				rect.yMin,
				rect.width - computedLabelWidth,
				rect.height),
				argument.argumentString, argumentTextInputStyle);
		}

		/// <summary>
		/// Unknown text falls back to the first enum name, so the argument always holds a valid
		/// name; "&gt;" steps forward and wraps, e.g. from index 2 of 3 back to 0.
		/// </summary>
		void DrawEnumArgument(InvokableMethodArgument argument, Rect rect, int computedLabelWidth)
		{
			string[] values = Enum.GetNames(argument.argumentType);
			int valueIndex = 0;
			for (int i = 0; i < values.Length; i++)
			{
				if (values[i] == argument.argumentString)
				{
					valueIndex = i;
					break;
				}
			}

			var arrowButtonWidth = nextEnumValueButtonWidth;
			var textInputWidth = rect.width - computedLabelWidth - arrowButtonWidth;
			// The current name is shown as a label in text-field style, so it cannot be typed,
			// only cycled.
			GUI.Label(new Rect(rect.xMin + computedLabelWidth, rect.yMin, textInputWidth, rect.height), argument.argumentString, argumentTextInputStyle);
			if (GUI.Button(new Rect(rect.xMin + computedLabelWidth + textInputWidth, rect.yMin, arrowButtonWidth, rect.height), ">"))
			{
				valueIndex = (valueIndex + 1) % values.Length;
			}

			argument.argumentString = values[valueIndex];
		}

		/// <summary>
		/// The argument string is read as checked only when it is "true" and is written back as
		/// "true" or "false" every frame.
		/// </summary>
		void DrawBoolArgument(InvokableMethodArgument argument, Rect rect, int computedLabelWidth)
		{
			var arrowButtonWidth = nextEnumValueButtonWidth;
			var booleanWidth = rect.width - computedLabelWidth - arrowButtonWidth;
			bool value = GUI.Toggle(new Rect(rect.xMin + computedLabelWidth, rect.yMin, booleanWidth, rect.height), argument.argumentString == "true", "");
			argument.argumentString = value ? "true" : "false";
		}

		/// <summary>
		/// The header toggle is drawn even when the log is hidden, matching the header height
		/// GetLogSize always counts.
		/// </summary>
		Cursor DrawLog(Cursor cursor)
		{
			content.text = (((showLog) ? " -" : "+") + " Log");
			showLog = GUI.Toggle(cursor.Allocate(_componentBackground, null), showLog, content, _componentBackground);

			if (showLog)
			{
				for (int i = 0; i < _log.Count; i++)
				{
					CachedLogEntry entry = _log[i];

					// May get cleared to save memory.
					if (entry.cachedText == null)
						entry.BuildDisplay();

					content.text = entry.cachedText;
					Vector2 size = logStyle.CalcSize(content);
					GUI.Label(new Rect(cursor.x, cursor.y, size.x, size.y), content, logStyle);

					// Each line advances the cursor by its measured height, the same sizes
					// GetLogSize adds up.
					cursor.y += size.y;
				}
			}

			return cursor;
		}
		
		/// <summary>
		/// Uses the C# keyword for eight common types and Type.Name otherwise, which has no
		/// namespace.
		/// </summary>
		string GetBeautifiedTypeName(Type type)
		{
			if (type == typeof(string))
				return "string";
			if (type == typeof(int))
				return "int";
			if (type == typeof(uint))
				return "uint";
			if (type == typeof(object))
				return "object";
			if (type == typeof(void))
				return "void";
			if (type == typeof(bool))
				return "bool";
			if (type == typeof(float))
				return "float";
			if (type == typeof(double))
				return "double";
			return type.Name;
		}

		static Texture2D _CreateMonoColorTexture(Color color)
		{
			// Each call creates a new 1x1 texture; UpdateStyling releases those of the restyle
			// before.
			var overlayColors = new[] { color };

			var overlayTexture = new Texture2D(1, 1);
			overlayTexture.SetPixels(overlayColors);

			// Apply uploads the single pixel so the texture can be drawn.
			overlayTexture.Apply();

			return overlayTexture;
		}

		/// <summary>
		/// Opens a scroll view and moves it with a single tracked finger; fingerID is -1 while no
		/// finger is tracked, and the caller must close the view with GUI.EndScrollView.
		/// </summary>
		Vector2 TouchScrollView(Rect scrollRect, Vector2 scrollPos, Rect contentRect, ref int fingerID)
		{
			scrollPos = GUI.BeginScrollView(scrollRect, scrollPos, contentRect, false, false);

			foreach (Touch aTouch in Input.touches)
			{
				// Only a touch starting inside the scroll rect, while no finger is tracked, is
				// claimed.
				if (aTouch.phase == TouchPhase.Began && fingerID == -1)
				{
					Vector2 tappedFingerPosition = GetGUIPosition(aTouch);
					if (scrollRect.Contains(tappedFingerPosition))
						fingerID = aTouch.fingerId;
				}
				else if (fingerID == aTouch.fingerId)
				{
					Vector2 touchDelta = FixedTouchDelta(aTouch);
					// Touch y grows upward and GUI y downward, so negating only x makes the
					// content follow the finger on both axes; the movement is damped to 30%.
					touchDelta.x = -touchDelta.x;
					scrollPos += touchDelta * 0.3f;

					// Ending or cancelling the tracked touch releases it for a new finger.
					if (aTouch.phase == TouchPhase.Canceled || aTouch.phase == TouchPhase.Ended)
						fingerID = -1;
				}
			}

			return scrollPos;
		}

		void ScrollToBottom()
		{
			// Uses the full content height as the target offset.
			scrollPosition.y = GetContentSize().y;
		}
		
		void ScrollToTop()
		{
			scrollPosition = Vector2.zero;
		}

		/// <summary>
		/// Flips y from touch coordinates to GUI coordinates: touch y 100 on a 1000-high screen
		/// becomes 900.
		/// </summary>
		static Vector2 GetGUIPosition(Touch aTouch)
		{
			Vector2 scrollTouchPosition = aTouch.position;
			scrollTouchPosition.y = Screen.height - scrollTouchPosition.y;
			return scrollTouchPosition;
		}

		/// <summary>
		/// Scales the touch delta to this frame's duration: frame 0.016 s and touch 0.032 s give a
		/// factor of 0.5; a zero touch time gives infinity or NaN, and the factor falls back to 1.
		/// </summary>
		static Vector2 FixedTouchDelta(Touch aTouch)
		{
			float factor = Time.deltaTime / aTouch.deltaTime;
			if (factor == 0 || float.IsNaN(factor) || float.IsInfinity(factor))
				factor = 1;
			return aTouch.deltaPosition * factor;
		}

		#region Style and Sizing
		/// <summary>
		/// Screen dpi divided by the reference 117.5, e.g. 235 dpi gives 2; Screen.dpi is 0 when it
		/// cannot be determined, and then the scale is 1.
		/// </summary>
		public static float ScaleFactor
		{
			get
			{
				float iphone4Dpi = 117.5f;

				if (Screen.dpi != 0)
				{
					return Screen.dpi / iphone4Dpi;
				}

				return 1;
			}
		}
		#endregion
	}
}
