// Stand-in for the Spine runtime (spine-csharp, namespace Spine): skeletons and their animation
// state, without drawing. The art is not in the project, so an animation's length and the events
// it raises come from the placeholder file animations.txt beside this file (copied to the output).
// An animation plays for its length, raising its events on the way, then completes and loops,
// holds its last frame, or gives way to the animation queued after it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Spine
{
	public class Animation
	{
		/// <summary>The name, lower-case as the game reads it (Animation.name).</summary>
		public string name;

		internal readonly List<Event> events = new List<Event>();

		public string Name { get { return name; } }

		public float Duration { get; internal set; }
	}

	public class EventData
	{
		public string Name { get; internal set; }
	}

	public class Event
	{
		public EventData Data { get; internal set; }

		public float Time { get; internal set; }
	}

	public class Skin
	{
		public string Name { get; internal set; }
	}

	/// <summary>The animations of one skeleton, read from animations.txt: a line "skeleton/Name"
	/// is used for the skeleton of that name, else the line "Name"; an animation not listed lasts
	/// 1 second and raises no events.</summary>
	public class SkeletonData
	{
		static Dictionary<string, string[]> _lines;
		readonly Dictionary<string, Animation> _animations = new Dictionary<string, Animation>();

		public string Name { get; internal set; }

		public Animation FindAnimation(string animationName)
		{
			if (!_animations.TryGetValue(animationName, out Animation animation))
			{
				animation = new Animation { name = animationName, Duration = 1f };
				string[] line = Line(Name + "/" + animationName) ?? Line(animationName);
				if (line != null)
				{
					animation.Duration = float.Parse(line[1], System.Globalization.CultureInfo.InvariantCulture);
					foreach (string e in line.Skip(2))
					{
						string[] parts = e.Split('@');
						animation.events.Add(new Event { Data = new EventData { Name = parts[0] }, Time = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) });
					}
				}
				_animations[animationName] = animation;
			}
			return animation;
		}

		static string[] Line(string key)
		{
			if (_lines == null)
			{
				_lines = new Dictionary<string, string[]>();
				foreach (string text in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Spine", "animations.txt")))
				{
					string[] tokens = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					if (tokens.Length >= 2 && !tokens[0].StartsWith("#"))
					{
						_lines[tokens[0]] = tokens;
					}
				}
			}
			return _lines.TryGetValue(key, out string[] line) ? line : null;
		}
	}

	public class Skeleton
	{
		public Skeleton(SkeletonData data)
		{
			Data = data;
		}

		public SkeletonData Data { get; private set; }

		public Skin Skin { get; private set; }

		public float ScaleX { get; set; } = 1f;

		public float R { get; set; } = 1f;
		public float G { get; set; } = 1f;
		public float B { get; set; } = 1f;
		public float A { get; set; } = 1f;

		public void SetSkin(string skinName)
		{
			Skin = new Skin { Name = skinName };
		}

		public void SetSlotsToSetupPose()
		{
		}
	}

	public class TrackEntry
	{
		internal float delay;
		internal TrackEntry next;
		internal int loopsDone;
		internal int eventIndex;
		internal bool completed;

		public Animation Animation { get; internal set; }

		public bool Loop { get; set; }

		public int TrackIndex { get; internal set; }

		/// <summary>Seconds played since the entry became current.</summary>
		public float TrackTime { get; internal set; }
	}

	public class AnimationState
	{
		public delegate void TrackEntryDelegate(TrackEntry trackEntry);

		public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

		readonly SkeletonData _data;
		readonly SortedDictionary<int, TrackEntry> _tracks = new SortedDictionary<int, TrackEntry>();
		static readonly Animation Empty = new Animation { name = "<empty>" };

		public event TrackEntryDelegate Complete;

		public event TrackEntryEventDelegate Event;

		public float TimeScale { get; set; } = 1f;

		public AnimationState(SkeletonData data)
		{
			_data = data;
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return _tracks.TryGetValue(trackIndex, out TrackEntry entry) ? entry : null;
		}

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			return Set(trackIndex, _data.FindAnimation(animationName), loop);
		}

		public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
		{
			return Set(trackIndex, Empty, false);
		}

		TrackEntry Set(int trackIndex, Animation animation, bool loop)
		{
			var entry = new TrackEntry { Animation = animation, Loop = loop, TrackIndex = trackIndex };
			_tracks[trackIndex] = entry;
			return entry;
		}

		/// <summary>Queues the animation after the last one of the track; a delay of 0 or less
		/// counts from the end of that one (of its current loop when it loops).</summary>
		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry last = GetCurrent(trackIndex);
			if (last == null)
			{
				TrackEntry entry = SetAnimation(trackIndex, animationName, loop);
				entry.delay = delay;
				return entry;
			}
			while (last.next != null)
			{
				last = last.next;
			}
			var queued = new TrackEntry { Animation = _data.FindAnimation(animationName), Loop = loop, TrackIndex = trackIndex };
			if (delay <= 0f)
			{
				float duration = last.Animation.Duration;
				delay += duration == 0f ? last.TrackTime : last.Loop ? duration * (1 + (int)(last.TrackTime / duration)) : Math.Max(duration, last.TrackTime);
			}
			queued.delay = delay;
			last.next = queued;
			return queued;
		}

		public void ClearTracks()
		{
			_tracks.Clear();
		}

		public void Update(float delta)
		{
			foreach (TrackEntry entry in _tracks.Values.ToList())
			{
				float d = delta * TimeScale;
				if (entry.TrackTime == 0f && entry.delay > 0f)
				{
					entry.delay -= d;
					if (entry.delay > 0f)
					{
						continue;
					}
					d = -entry.delay;
					entry.delay = 0f;
				}
				Advance(entry, d);
			}
		}

		void Advance(TrackEntry entry, float d)
		{
			TrackEntry next = entry.next;
			if (next != null && entry.TrackTime + d >= next.delay)
			{
				float rest = entry.TrackTime + d - next.delay;
				Play(entry, next.delay - entry.TrackTime);
				if (GetCurrent(entry.TrackIndex) == entry)
				{
					next.delay = 0f;
					_tracks[entry.TrackIndex] = next;
					Advance(next, rest);
				}
				return;
			}
			Play(entry, d);
		}

		// Raises the events passed and a Complete at the end of each run; stops when a handler
		// has set another animation on the track.
		void Play(TrackEntry entry, float d)
		{
			entry.TrackTime += d;
			float duration = entry.Animation.Duration;
			List<Event> events = entry.Animation.events;
			while (!entry.completed)
			{
				float runStart = entry.loopsDone * duration;
				while (entry.eventIndex < events.Count && runStart + events[entry.eventIndex].Time <= entry.TrackTime)
				{
					Event e = events[entry.eventIndex++];
					Event?.Invoke(entry, e);
					if (GetCurrent(entry.TrackIndex) != entry)
					{
						return;
					}
				}
				if (entry.TrackTime < runStart + duration)
				{
					return;
				}
				entry.completed = !entry.Loop || duration <= 0f;
				entry.loopsDone++;
				entry.eventIndex = 0;
				Complete?.Invoke(entry);
				if (GetCurrent(entry.TrackIndex) != entry)
				{
					return;
				}
			}
		}
	}
}
