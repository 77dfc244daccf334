// Stand-in for the engine's Timeline: a director keeps one binding per track, and a host makes a
// timeline with named tracks and their output types. Nothing is played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Playables
{
	public struct PlayableBinding
	{
		public Object sourceObject { get; set; }
		public string streamName { get; set; }
		public Type outputTargetType { get; set; }
	}

	public class PlayableAsset : ScriptableObject { }

	public class PlayableDirector : Behaviour
	{
		readonly Dictionary<Object, Object> bindings = new Dictionary<Object, Object>();

		public PlayableAsset playableAsset;

		public Object GetGenericBinding(Object key)
		{
			return bindings.TryGetValue(key, out Object value) ? value : null;
		}

		public void SetGenericBinding(Object key, Object value)
		{
			bindings[key] = value;
		}
	}
}

namespace UnityEngine.Timeline
{
	using UnityEngine.Playables;

	public class TrackAsset : PlayableAsset
	{
		public Type outputType;
	}

	public class TimelineAsset : PlayableAsset
	{
		readonly List<TrackAsset> tracks = new List<TrackAsset>();

		/// <summary>
		/// Adds a track of that name whose binding takes the given type (the host's part).
		/// </summary>
		public TrackAsset AddTrack(string name, Type outputType)
		{
			TrackAsset track = new TrackAsset { name = name, outputType = outputType };
			tracks.Add(track);
			return track;
		}

		public IEnumerable<PlayableBinding> outputs
		{
			get { return tracks.Select(t => new PlayableBinding { sourceObject = t, streamName = t.name, outputTargetType = t.outputType }).ToList(); }
		}
	}
}
