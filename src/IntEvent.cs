/*
 * An event that pays or reports a whole number, such as the points of a rewarded ad.
 */
using UnityEngine.Events;

namespace GlobalFunction
{
	public class IntEvent : UnityEvent<int>
	{
	}
}
