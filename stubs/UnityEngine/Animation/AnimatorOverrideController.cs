// Stand-in for Unity's UnityEngine.AnimatorOverrideController: a base controller plus clips overridden by name.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();

		public AnimatorOverrideController() { }

		public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		// The clip that replaces the base controller's clip of that name (null when none is set).
		public AnimationClip this[string name]
		{
			get { AnimationClip clip; return overrides.TryGetValue(name, out clip) ? clip : null; }
			set { overrides[name] = value; }
		}
	}
}
