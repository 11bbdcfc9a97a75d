/*
 * Eases from one quaternion to another by applying Mathf.SmoothStep to each of the four components
 * separately, building the result without normalizing it.
 */
using UnityEngine;

namespace Jallatia.Autobahn.Generic.Extensions
{
	public static class JallatiaQuaternion
	{
		public static Quaternion SmoothStep(this Quaternion src, Quaternion dst, float t)
		{
			return new Quaternion(
				Mathf.SmoothStep(src.x, dst.x, t),
				Mathf.SmoothStep(src.y, dst.y, t),
				Mathf.SmoothStep(src.z, dst.z, t),
				Mathf.SmoothStep(src.w, dst.w, t)
			);
		}
	}
}
