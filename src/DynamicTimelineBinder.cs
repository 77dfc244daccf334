/*
 * Binds a named Timeline track output on a PlayableDirector, found on this object or a parent, to
 * a target object, in play mode and in edit mode. UpdateBinding picks the destination timeline
 * through SetTargetTimeline. It returns early if the track already points at the target; otherwise
 * it selects a track output by BindMode and calls SetGenericBinding. Proxy-mode binders act only
 * as target providers: they register in the static proxySubjects list and raise
 * proxySubjectChanged with their track name. Binders whose target location is ProxySubject
 * register in proxies and rebind when a subject with the same track name appears. Update polls for
 * destination changes only when the frequency is DestinationChanges.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TordeRel;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Serialization;
using UnityEngine.Timeline;


/// <inheritdoc />
/// <summary>
/// Allows binding a Timeline Track to an Object dynamically at runtime.
/// </summary>
[ExecuteInEditMode]
public class DynamicTimelineBinder : InitializationBehaviour
{
	public enum BindFrequency
	{
		EditorOnly,
		InitialDestination,
		DestinationChanges
	}

	public enum BindMode
	{
		First,
		PreferEmpty,
		Empty,
		Proxy
	}

	public enum BindTargetLocation
	{
		Self,
		Override,
		ProxySubject
	}

	public enum DestinationTimelineSource
	{
		PlayableDirector,
		TimelineAsset
	}


	/// <summary>
	/// EditorOnly makes OnServiceChanged skip rebinding, and only DestinationChanges lets Update
	/// poll for a new destination timeline.
	/// </summary>
	[SerializeField] private BindFrequency bindFrequency = BindFrequency.InitialDestination;

	[SerializeField] private BindTargetLocation bindTargetLocation;
	[SerializeField] private GameObject bindTargetOverride;

	[SerializeField] private BindMode bindMode;

	[NonSerialized] public PlayableDirector playableDirector;

	[SerializeField] [FormerlySerializedAs("timelineSource")]
	private DestinationTimelineSource destinationTimeline;

	[SerializeField] private TimelineAsset targetTimelineAsset;

	/// <summary>
	/// Set only by SetTargetTimeline. Update compares it with the current destination to detect a
	/// change.
	/// </summary>
	[NonSerialized] public TimelineAsset _targetTimeline;

	[SerializeField] private string trackName = "";

	public GameObject BindTargetObject
	{
		get
		{
			switch (bindTargetLocation)
			{
				case BindTargetLocation.Self:
					return gameObject;
				case BindTargetLocation.Override:
					// An unassigned override falls back to this binder's own GameObject.
					return (bindTargetOverride == null) ? gameObject : bindTargetOverride;
				case BindTargetLocation.ProxySubject:
					// Uses the first registered Proxy binder with the same track name, other than
					// this one, and resolves that subject's own BindTargetObject in turn. Returns
					// null while no such subject exists.
					return FindProxySubject(trackName)?.BindTargetObject;
				default:
					return null;
			}
		}
	}
	public DynamicTimelineBinder FindProxySubject(string trackName)
	{
		return proxySubjects.FirstOrDefault(x => x.trackName == trackName && x != this);
	}

	protected override IEnumerable AwakeEx()
	{
		// Base initialization finishes before this binder joins the static lists.
		yield return WaitAll(base.AwakeEx());
		if (bindTargetLocation == BindTargetLocation.ProxySubject)
		{
			proxies.Add(this);
			proxySubjectChanged += DynamicTimelineBinder_proxySubjectChanged;
		}
		if (bindMode == BindMode.Proxy)
		{
			proxySubjects.Add(this);
			// The subject is added to the list before the event fires, so waiting proxies with
			// this track name can find it through FindProxySubject when they rebind.
			proxySubjectChanged.InvokeNullChecked(trackName);
		}
		else
		{
			// Proxy binders never bind a track, so only the other modes look up a director.
			playableDirector = GetComponentInParent<PlayableDirector>();
		}
	}


	protected override void OnDestroyEx()
	{
		base.OnDestroyEx();
		// The lists and event are static, so without this cleanup a destroyed binder would stay
		// referenced and keep receiving UpdateBinding calls.
		proxySubjects.Remove(this);
		proxies.Remove(this);
		proxySubjectChanged -= DynamicTimelineBinder_proxySubjectChanged;
	}

	protected override void OnServiceChanged()
	{
		base.OnServiceChanged();
		if (bindFrequency == BindFrequency.EditorOnly)
			return;
		UpdateBinding();
	}

	public UnityEngine.Object GetBindTargetReference(PlayableBinding trackBinding)
	{
		var bindTarget = BindTargetObject;

		if (bindTarget == null)
			return null;

		// A GameObject-typed output gets the object itself, and component or interface types get
		// the matching component. Any other output type, or a missing component, yields null.
		if (trackBinding.outputTargetType == typeof(GameObject))
			return bindTarget;
		if (typeof(Component).IsAssignableFrom(trackBinding.outputTargetType)
		    || typeof(MonoBehaviour).IsAssignableFrom(trackBinding.outputTargetType)
		    || trackBinding.outputTargetType.IsInterface)
		{
			return bindTarget.GetComponent(trackBinding.outputTargetType);
		}

		return null;
	}


	public PlayableBinding GetCurrentlyBoundTrack(TimelineAsset timeline, out UnityEngine.Object bindTargetReference)
	{
		// Succeeds only for an output named trackName whose director binding is already the exact
		// target reference. The out value is then non-null, and UpdateBinding treats that as
		// nothing to do.
		foreach (var x in timeline.outputs)
		{
			if (x.sourceObject == null)
				continue;
			if (x.streamName != trackName)
				continue;
			bindTargetReference = GetBindTargetReference(x);
			if (bindTargetReference == null)
			{
				continue;
			}

			// ReferenceEquals compares identity rather than going through Unity's overloaded
			// equality.
			if (ReferenceEquals(GetBoundObjectReference(x), bindTargetReference))
			{
				return x;
			}
		}

		bindTargetReference = null;

		return new PlayableBinding();
	}

	public UnityEngine.Object GetBoundObjectReference(PlayableBinding binding)
	{
		if (playableDirector == null || binding.sourceObject == null)
			return null;
		
		return playableDirector.GetGenericBinding(binding.sourceObject);
	}

	/// <summary>
	/// Returns a default binding when nothing matches, and always in Proxy mode. For example,
	/// PreferEmpty with two "Anim" tracks, the first bound and the second unbound, picks the
	/// second; if both are bound it falls back to the first.
	/// </summary>
	public PlayableBinding GetBindingTarget(TimelineAsset timeline)
	{
		var bindingTarget = new PlayableBinding();
		switch (bindMode)
		{
			case BindMode.First:
				bindingTarget = timeline.outputs.FirstOrDefault(x => x.streamName == trackName);
				break;
			case BindMode.Empty:
				bindingTarget = timeline.outputs.FirstOrDefault(x => x.streamName == trackName && GetBoundObjectReference(x) == null);
				break;
			case BindMode.PreferEmpty: 
				bindingTarget =  timeline.outputs.FirstOrDefault(x => x.streamName == trackName && GetBoundObjectReference(x) == null);
				// A default PlayableBinding has no stream name, which marks "not found" here and
				// in UpdateBinding.
				if (string.IsNullOrEmpty(bindingTarget.streamName))
				{
					bindingTarget = timeline.outputs.FirstOrDefault(x => x.streamName == trackName);
				}
				break;
		}

		return bindingTarget;
	}

	public string GetNoTrackErrorMessage()
	{
		switch (bindMode)
		{
			case BindMode.First:
			case BindMode.PreferEmpty:
				return $"Track with Name \"{trackName}\" not found!";
			case BindMode.Empty:
				return $"Empty Track with Name \"{trackName}\" not found!";
		}
		return "";
	}

	public void UpdateBinding()
	{
		// Proxy binders, an empty track name or a missing director end the call before the
		// timeline is resolved.
		if(bindMode == BindMode.Proxy || string.IsNullOrEmpty(trackName) || !playableDirector)
			return;

		SetTargetTimeline();

		if (!_targetTimeline)
			return;


		// The subject is not registered yet, so the binder waits until proxySubjectChanged reports
		// this track name.
		if(bindTargetLocation == BindTargetLocation.ProxySubject && BindTargetObject == null)
			return;
		var boundTimelineTrack = GetCurrentlyBoundTrack(_targetTimeline, out var actuallyBoundRef);
		if (actuallyBoundRef != null)
			return;

		boundTimelineTrack = GetBindingTarget(_targetTimeline);
		if (string.IsNullOrEmpty(boundTimelineTrack.streamName))
		{
			// A missing track is logged only when the destination is an explicit TimelineAsset.
			if (destinationTimeline != DestinationTimelineSource.PlayableDirector)
			{
				Debug.LogError(GetNoTrackErrorMessage(), this);
			}
			return;
		}

		var bindTarget = GetBindTargetReference(boundTimelineTrack);
		var oldBindTarget = GetBoundObjectReference(boundTimelineTrack);
		// A different object already bound to the chosen track is replaced, with a warning.
		if (oldBindTarget != null && !ReferenceEquals(oldBindTarget, bindTarget))
		{
			Debug.LogWarningFormat(this, "Track with Name {0} is already bound! Binding gets overwritten!", trackName);
		}

		playableDirector.SetGenericBinding(boundTimelineTrack.sourceObject, bindTarget);
	}


	public static event Action<string> proxySubjectChanged;
	public static List<DynamicTimelineBinder> proxies = new List<DynamicTimelineBinder>();
	public static List<DynamicTimelineBinder> proxySubjects = new List<DynamicTimelineBinder>();


	private void DynamicTimelineBinder_proxySubjectChanged(string trackName)
	{
		if(trackName != this.trackName)
			return;
		UpdateBinding();
	}



	private void Update()
	{
		// In play mode polling waits for initialization. In edit mode, under ExecuteInEditMode, it
		// runs regardless.
		if(Application.isPlaying && !this.IsInitialized())
			return;

		if(bindMode == BindMode.Proxy)
			return;

		if(!playableDirector)
			return;

		if(bindFrequency != BindFrequency.DestinationChanges)
			return;

		switch (destinationTimeline)
		{
			case DestinationTimelineSource.PlayableDirector:
				// UpdateBinding refreshes _targetTimeline through SetTargetTimeline, so once it
				// has run, these checks stop further calls until the destination changes again.
				if (_targetTimeline == playableDirector.playableAsset)
					return;
				break;
			case DestinationTimelineSource.TimelineAsset:
				if (_targetTimeline == targetTimelineAsset)
					return;
				break;
		}

		UpdateBinding();
	}

	
	/// <summary>
	/// Lets InitialDestination read the director's asset on the first SetTargetTimeline call only.
	/// </summary>
	private bool initiallySet = false;
	public void SetTargetTimeline()
	{
		switch (destinationTimeline)
		{
			case DestinationTimelineSource.PlayableDirector:
				switch (bindFrequency)
				{
					case BindFrequency.InitialDestination:
						// Later calls keep the cached timeline even if the director's asset
						// changes. While it stays null, every call in play mode logs an error
						// again.
						if (!initiallySet)
						{
							_targetTimeline = playableDirector?.playableAsset as TimelineAsset;
						}
						if (!_targetTimeline && Application.isPlaying)
						{
							if (!playableDirector)
							{
								Debug.LogError("PlayableDirector not found. Will never bind to track.", this);
							}
							else
							{
								Debug.LogError("PlayableDirector has no \"TimelineAsset\" set. Will never bind to track", this);
							}
						}
						break;
					case BindFrequency.DestinationChanges:
						_targetTimeline = playableDirector?.playableAsset as TimelineAsset;
						break;
				}
				break;
			case DestinationTimelineSource.TimelineAsset:
				_targetTimeline = targetTimelineAsset;
				break;
		}

		// Set after any branch, including the TimelineAsset source.
		initiallySet = true;
	}
}
