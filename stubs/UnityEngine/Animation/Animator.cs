// Stand-in for Unity's UnityEngine.Animator: parameters are stored and read back by name or hash; art does not
// play. A clip is only its keys, given as data on the component (m_Clips): a trigger starts the clip named for
// it (a clip with waitWhile holds its keys while that bool is true, as a charge move waits for its release);
// each key, at its time, switches a child object (path from this object) on or off and/or sends an animation
// event (functionName) to the scripts of this object. Any trigger ends the clip that plays, and what it switched
// on goes off, as leaving an animator state does; so does disabling the Animator. Playing animators are stepped
// once a frame, after Update and before LateUpdate. States and state machine behaviours run only when called.
// A parameter exists once it is first set, with the type of that first setter; unknown ones read as false/0.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

		class Parameter
		{
			public string name;
			public AnimatorControllerParameterType type;
			public float floatValue;
			public int intValue;
			public bool boolValue;
		}

		[Serializable]
		class Clip
		{
			public string trigger;
			public string waitWhile;
			public List<Key> keys;
		}

		[Serializable]
		class Key
		{
			public float time;
			public string path;
			public bool active;
			public string functionName;
		}

		// Enabled animators on active scene objects.
		static readonly List<Animator> live = new List<Animator>();

		[SerializeField] RuntimeAnimatorController m_Controller;
		[SerializeField] List<Clip> m_Clips;
		[NonSerialized] Dictionary<int, Parameter> values;
		[NonSerialized] List<int> order;
		[NonSerialized] Clip playing;
		[NonSerialized] float startTime;
		[NonSerialized] int nextKey;
		[NonSerialized] readonly List<GameObject> switchedOn = new List<GameObject>();

		public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }

		public float speed { get; set; } = 1f;

		// 32-bit FNV-1a of the UTF-16 code units: the same name always gives the same hash.
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) { h ^= c; h *= 16777619; }
			int hash = (int)h;
			lock (hashNames) hashNames[hash] = name;
			return hash;
		}

		public AnimatorControllerParameter[] parameters
		{
			get
			{
				List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
				if (values != null)
					foreach (int id in order)
						list.Add(new AnimatorControllerParameter { name = values[id].name, type = values[id].type });
				return list.ToArray();
			}
		}

		Parameter Find(int id)
		{
			Parameter p;
			return values != null && values.TryGetValue(id, out p) ? p : null;
		}

		Parameter Get(int id, AnimatorControllerParameterType type)
		{
			Parameter p = Find(id);
			if (p != null) return p;
			if (values == null) { values = new Dictionary<int, Parameter>(); order = new List<int>(); }
			string name;
			lock (hashNames) hashNames.TryGetValue(id, out name);
			p = new Parameter { name = name, type = type };
			values[id] = p;
			order.Add(id);
			return p;
		}

		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { Get(id, AnimatorControllerParameterType.Float).floatValue = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { Parameter p = Find(id); return p == null ? 0f : p.floatValue; }

		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { Get(id, AnimatorControllerParameterType.Int).intValue = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { Parameter p = Find(id); return p == null ? 0 : p.intValue; }

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { Get(id, AnimatorControllerParameterType.Bool).boolValue = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { Parameter p = Find(id); return p != null && p.boolValue; }

		// A trigger stays set until ResetTrigger (no transition consumes it here).
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

		public void SetTrigger(int id)
		{
			Get(id, AnimatorControllerParameterType.Trigger).boolValue = true;
			Stop();
			if (m_Clips == null) return;
			foreach (Clip clip in m_Clips)
				if (StringToHash(clip.trigger) == id)
				{
					playing = clip;
					startTime = float.NaN;
					nextKey = 0;
					return;
				}
		}

		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { Get(id, AnimatorControllerParameterType.Trigger).boolValue = false; }

		internal override void OnEngineEnable() { if (!live.Contains(this)) live.Add(this); }

		internal override void OnEngineDisable()
		{
			live.Remove(this);
			Stop();
		}

		// Ends the clip that plays: what it switched on goes off.
		void Stop()
		{
			playing = null;
			foreach (GameObject go in switchedOn.ToArray())
				if (go != null) go.SetActive(false);
			switchedOn.Clear();
		}

		internal static void StepAll()
		{
			foreach (Animator a in live.ToArray())
				if (!a.isDestroyed && a.playing != null) a.Step();
		}

		// Runs the keys whose time has come; a key's event may start another clip.
		void Step()
		{
			Clip clip = playing;
			if (float.IsNaN(startTime))
			{
				if (!string.IsNullOrEmpty(clip.waitWhile) && GetBool(clip.waitWhile)) return;
				startTime = Time.time;
			}
			float t = Time.time - startTime;
			while (playing == clip && nextKey < clip.keys.Count && clip.keys[nextKey].time <= t)
			{
				Key key = clip.keys[nextKey++];
				Transform child = string.IsNullOrEmpty(key.path) ? null : transform.Find(key.path);
				if (child != null)
				{
					child.gameObject.SetActive(key.active);
					if (key.active) switchedOn.Add(child.gameObject);
					else switchedOn.Remove(child.gameObject);
				}
				if (!string.IsNullOrEmpty(key.functionName)) gameObject.SendMessage(key.functionName);
			}
			if (playing == clip && nextKey >= clip.keys.Count)
			{
				playing = null;
				switchedOn.Clear();
			}
		}
	}
}

namespace UnityEngine.StandIn
{
	internal static partial class Engine
	{
		static partial void AnimationStep() { Animator.StepAll(); }
	}
}
