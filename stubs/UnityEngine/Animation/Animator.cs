// Stand-in for Unity's UnityEngine.Animator: parameters are stored and read back by name or hash; clips do not
// play (art), so states, animation events and state machine behaviours run only when something calls them.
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

		[SerializeField] RuntimeAnimatorController m_Controller;
		[NonSerialized] Dictionary<int, Parameter> values;
		[NonSerialized] List<int> order;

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
		public void SetTrigger(int id) { Get(id, AnimatorControllerParameterType.Trigger).boolValue = true; }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { Get(id, AnimatorControllerParameterType.Trigger).boolValue = false; }
	}
}
