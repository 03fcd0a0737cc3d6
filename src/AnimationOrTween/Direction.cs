using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// Direction that the tween is supposed to play.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// Values are signs: Reverse is -1 and Forward is 1, so multiplying flips direction.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}
}
