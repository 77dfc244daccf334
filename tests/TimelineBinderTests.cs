/*
 * Checks that DynamicTimelineBinder binds a timeline's named track to the right object under each
 * mode. Each test gets a new director playing a timeline with one GameObject track named Hero, and
 * binders are added as its children. BindingOf reads the director's binding for a track index, so
 * assertions name tracks by their position.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;

public class TimelineBinderTests
{
	PlayableDirector director;
	TimelineAsset timeline;

	public TimelineBinderTests()
	{
		// xUnit builds a new instance for every test, so this setup runs fresh each time.
		Host.Reset();
		timeline = new TimelineAsset();
		timeline.AddTrack("Hero", typeof(GameObject));
		director = new GameObject("Director").AddComponent<PlayableDirector>();
		director.playableAsset = timeline;
	}

	DynamicTimelineBinder AddBinder(string name, string json)
	{
		var go = new GameObject(name);
		go.transform.parent = director.transform;
		return Inspector.Add<DynamicTimelineBinder>(go, json);
	}

	Object BindingOf(TimelineAsset asset, int track)
	{
		// The track is taken by its position in the asset's outputs.
		return director.GetGenericBinding(asset.outputs.ElementAt(track).sourceObject);
	}

	[Fact]
	public void BindsTheNamedTrackToItsObjectOnceInitialized()
	{
		var binder = AddBinder("Hero", "{\"trackName\": \"Hero\"}");
		Host.Frame();

		Assert.True(binder.IsInitialized());
		Assert.Same(binder.gameObject, BindingOf(timeline, 0));
	}

	[Fact]
	public void PreferEmptySkipsABoundTrackAndEmptyLogsWhenNoneIsFree()
	{
		// This makes a second Hero track, and the first one is already bound to Other.
		timeline.AddTrack("Hero", typeof(GameObject));
		var other = new GameObject("Other");
		director.SetGenericBinding(timeline.outputs.First().sourceObject, other);

		var preferEmpty = AddBinder("First", "{\"trackName\": \"Hero\", \"bindMode\": \"PreferEmpty\"}");
		// PreferEmpty skips the bound track and binds the free second track as soon as it is
		// added.
		Assert.Same(other, BindingOf(timeline, 0));
		Assert.Same(preferEmpty.gameObject, BindingOf(timeline, 1));

		using (var log = new LogCapture())
		{
			var go = new GameObject("Late");
			go.transform.parent = director.transform;
			// The object is inactive so the mode and target timeline are set before the binder
			// starts.
			go.SetActive(false);
			var empty = go.AddComponent<DynamicTimelineBinder>();
			JsonUtility.FromJsonOverwrite("{\"trackName\": \"Hero\", \"bindMode\": \"Empty\", \"destinationTimeline\": \"TimelineAsset\"}", empty);
			Inspector.SetReference(empty, "targetTimelineAsset", timeline);
			go.SetActive(true);

			Assert.Contains("Error: Empty Track with Name \"Hero\" not found!", log.messages);
			// With no empty Hero track left, an error is logged and track 1 keeps its binding.
			Assert.Same(preferEmpty.gameObject, BindingOf(timeline, 1));
		}
	}

	[Fact]
	public void AProxySubjectWaitsForItsProxyThenBindsItsTarget()
	{
		AddBinder("Subject", "{\"trackName\": \"Hero\", \"bindTargetLocation\": \"ProxySubject\"}");
		Host.Frame();
		// The subject binds nothing until a proxy exists.
		Assert.Null(BindingOf(timeline, 0));

		var proxy = Inspector.Add<DynamicTimelineBinder>(new GameObject("Proxy"), "{\"trackName\": \"Hero\", \"bindMode\": \"Proxy\"}");

		// Once the proxy is added, the track is bound to the proxy's object.
		Assert.Same(proxy.gameObject, BindingOf(timeline, 0));
	}

	[Fact]
	public void DestinationChangesBindsAgainWhenTheDirectorsAssetIsSwapped()
	{
		var binder = AddBinder("Hero", "{\"trackName\": \"Hero\", \"bindFrequency\": \"DestinationChanges\"}");
		Host.Frame();
		var next = new TimelineAsset();
		next.AddTrack("Hero", typeof(GameObject));

		// Swapping the director's asset and running one frame binds the new asset's Hero track
		// too.
		director.playableAsset = next;
		Host.Frame();

		Assert.Same(binder.gameObject, BindingOf(next, 0));
	}
}
