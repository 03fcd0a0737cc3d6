using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// What to do with the tween when the collider gets enabled.
	/// </summary>

	public enum EnableCondition
	{
		/// <summary>
		/// Chooses how a tween reacts when its collider becomes enabled.
		/// </summary>
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}
}
