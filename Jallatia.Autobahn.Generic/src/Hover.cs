/*
 * Bobs the object along each axis enabled in Directions with a sine of Time.time scaled by Speed
 * and Magnitude.
 */
using Unity.Mathematics;
using UnityEngine;

namespace Jallatia.Autobahn.Generic
{
	public class Hover : MonoBehaviour
	{
		public float Magnitude = 1f;
		public float Speed = 1f;
		public bool3 Directions = new bool3(true, true, true);

		private Vector3 _last;

		private void Update()
		{
			var cur = new Vector3(
				Directions.x ? Mathf.Sin(Time.time * Speed) * Magnitude : 0f,
				Directions.y ? Mathf.Sin(Time.time * Speed) * Magnitude : 0f,
				Directions.z ? Mathf.Sin(Time.time * Speed) * Magnitude : 0f
			);
			// Only the change since the last frame is applied, so other movement of the transform
			// is kept; Translate works in local space by default.
			var delta = cur - _last;
			transform.Translate(delta);
			_last = cur;
		}
	}
}
