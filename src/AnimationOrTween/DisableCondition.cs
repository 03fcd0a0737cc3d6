using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// What to do with the object after the tween is finished.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// Signs match Direction, so a finished direction can be compared with this value.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}
}
