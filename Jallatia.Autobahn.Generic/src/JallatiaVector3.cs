using UnityEngine;

namespace Jallatia.Autobahn.Generic
{
	public static class JallatiaVector3
	{
		public static bool AboutEquals(this Vector3 a, Vector3 b, float tolerance)
		{
			return Vector3.Distance(a, b) <= tolerance;
		}

		/// <summary>
		/// The sideways part of targetDir about up, positive to the left of forward and zero straight
		/// ahead; e.g. forward (0, 0, 1) and targetDir (-5, 0, 10) give 5.
		/// </summary>
		public static float AngleDir(Vector3 forward, Vector3 targetDir, Vector3 up)
		{
			return Vector3.Dot(Vector3.Cross(targetDir, forward.normalized), up.normalized);
		}
	}
}
