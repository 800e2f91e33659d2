// Replacement of the Spine runtime (not the original package): a plain stand-in of the skeleton animation renderer.
// Nothing is drawn; an animation plays for a fixed time, then its track entry raises Complete and the queued
// animation follows.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
	public class SkeletonData { }

	public class Bone
	{
		public float worldX;
		public float worldY;
	}

	public class Skeleton
	{
		readonly Dictionary<string, Bone> bones = new Dictionary<string, Bone>();

		/// <summary>
		/// Does nothing in this stub, while the Spine runtime resets every slot's attachment and
		/// color to the setup pose.
		/// </summary>
		public void SetSlotsToSetupPose() { }

		public void SetBonesToSetupPose()
		{
			foreach (Bone b in bones.Values)
			{
				b.worldX = 0f;
				b.worldY = 0f;
			}
		}

		public Bone FindBone(string boneName)
		{
			// An unknown name adds a new bone at world position zero here, where the Spine
			// runtime's FindBone returns null.
			if (!bones.TryGetValue(boneName, out Bone b)) bones[boneName] = b = new Bone();
			return b;
		}
	}

	public class TrackEntry
	{
		/// <summary>How long one play of an animation lasts in this stand-in.</summary>
		public const float Duration = 1f;

		internal string animation;
		internal bool loop;
		internal float delay;
		internal float time;
		internal int loops;

		public event AnimationState.CompleteDelegate Complete;

		internal void RaiseComplete(AnimationState state, int track) { Complete?.Invoke(state, track, loops); }
	}

	public class AnimationState
	{
		public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

		readonly Dictionary<int, TrackEntry> current = new Dictionary<int, TrackEntry>();
		readonly Dictionary<int, Queue<TrackEntry>> queued = new Dictionary<int, Queue<TrackEntry>>();

		public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
		{
			Queue(trackIndex).Clear();
			TrackEntry e = new TrackEntry { animation = animationName, loop = loop };
			current[trackIndex] = e;
			return e;
		}

		public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
		{
			TrackEntry e = new TrackEntry { animation = animationName, loop = loop, delay = delay };
			if (GetCurrent(trackIndex) == null) current[trackIndex] = e;
			else Queue(trackIndex).Enqueue(e);
			return e;
		}

		public void ClearTracks()
		{
			current.Clear();
			queued.Clear();
		}

		public TrackEntry GetCurrent(int trackIndex)
		{
			return current.TryGetValue(trackIndex, out TrackEntry e) ? e : null;
		}

		Queue<TrackEntry> Queue(int trackIndex)
		{
			if (!queued.TryGetValue(trackIndex, out Queue<TrackEntry> q)) queued[trackIndex] = q = new Queue<TrackEntry>();
			return q;
		}

		internal void Update(float delta)
		{
			foreach (int track in new List<int>(current.Keys))
			{
				TrackEntry e = current[track];
				e.time += delta;
				Queue<TrackEntry> q = Queue(track);
				if (q.Count > 0 && e.time >= (q.Peek().delay > 0f ? q.Peek().delay : TrackEntry.Duration))
				{
					if (e.loops == 0 && e.time >= TrackEntry.Duration) e.RaiseComplete(this, track);
					current[track] = q.Dequeue();
					continue;
				}
				if (!e.loop && e.loops > 0) continue;
				while (e.time >= TrackEntry.Duration * (e.loops + 1))
				{
					e.loops++;
					e.RaiseComplete(this, track);
					if (!e.loop) break;
				}
			}
		}
	}
}

public class AtlasAsset : ScriptableObject
{
	public TextAsset atlasFile;
	public Material[] materials;
}

public class SkeletonDataAsset : ScriptableObject
{
	public AtlasAsset[] atlasAssets;
	public TextAsset skeletonJSON;
	public string[] fromAnimation;
	public string[] toAnimation;
	public float[] duration;
	public float defaultMix;
	public float scale = 1f;
	Spine.SkeletonData data;

	public void Reset() { data = null; }

	public Spine.SkeletonData GetSkeletonData(bool quiet)
	{
		// The quiet flag and the asset's JSON and atlases are ignored: an empty SkeletonData is
		// made once and kept until Reset, whereas the Spine runtime parses the skeleton file.
		if (data == null) data = new Spine.SkeletonData();
		return data;
	}
}

[RequireComponent(typeof(MeshRenderer))]
public class SkeletonAnimation : MonoBehaviour
{
	public SkeletonDataAsset skeletonDataAsset;
	public string initialSkinName;
	public bool loop;
	public Spine.AnimationState state = new Spine.AnimationState();
	public Spine.Skeleton skeleton = new Spine.Skeleton();

	public string AnimationName
	{
		get
		{
			Spine.TrackEntry e = state.GetCurrent(0);
			return e == null ? null : e.animation;
		}
		set { state.SetAnimation(0, value, loop); }
	}

	public void Reset()
	{
		state = new Spine.AnimationState();
		skeleton = new Spine.Skeleton();
		if (skeletonDataAsset != null) skeletonDataAsset.GetSkeletonData(false);
	}

	void Update()
	{
		state.Update(Time.deltaTime);
	}
}
