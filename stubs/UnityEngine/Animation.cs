// Stands in for the Unity engine: Animation, the legacy clip player. It keeps which clips play; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }

		// A clip has no length here, so only a looping one goes on playing.
		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in states.Values)
					if (s.playing && s.wrapMode == WrapMode.Loop) return true;
				return false;
			}
		}

		// The state of the clip with that name, made when first asked for; it wraps as the Animation does,
		// or as the default clip does when the Animation sets no wrap mode.
		public AnimationState this[string name]
		{
			get
			{
				if (!states.TryGetValue(name, out AnimationState s))
				{
					WrapMode mode = wrapMode != 0 || clip == null || clip.name != name ? wrapMode : clip.wrapMode;
					states[name] = s = new AnimationState { wrapMode = mode };
				}
				return s;
			}
		}

		public bool Play() => clip != null && PlayState(clip.name);

		public void CrossFade(string animation, float fadeLength = 0.3f) => PlayState(animation);

		bool PlayState(string name)
		{
			Stop();
			this[name].playing = true;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in states.Values) s.playing = false;
		}

		public void Stop(string name)
		{
			if (states.TryGetValue(name, out AnimationState s)) s.playing = false;
		}
	}
}
