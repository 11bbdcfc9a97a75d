/*
 * Each frame copies Target's world position plus Offset onto this transform, leaving every axis
 * flagged in Fixed at its current value; without a Target nothing moves.
 */
using Unity.Mathematics;
using UnityEngine;

namespace Jallatia.Autobahn.Generic
{
	public class Follow : MonoBehaviour
	{
		public bool3 Fixed;
		public Vector3 Offset;
		public Transform Target;

		public void Update()
		{
			if (!Target)
				return;
			var pos = transform.position;
			var tPos = Target.position;
			if (!Fixed.x) pos.x = tPos.x + Offset.x;
			if (!Fixed.y) pos.y = tPos.y + Offset.y;
			if (!Fixed.z) pos.z = tPos.z + Offset.z;
			transform.position = pos;
		}
	}
}
