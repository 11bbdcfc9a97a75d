/*
 * Rotates the transform each frame by Speed degrees per second about every axis enabled in
 * Directions, in local space by default.
 */
using Unity.Mathematics;
using UnityEngine;

namespace Jallatia.Autobahn
{
	public class Spin : MonoBehaviour
	{
		public float Speed = 1f;
		public bool3 Directions = new bool3(true, true, true);

		void Update()
		{
			transform.Rotate(
				Directions.x ? Speed * Time.deltaTime : 0f,
				Directions.y ? Speed * Time.deltaTime : 0f,
				Directions.z ? Speed * Time.deltaTime : 0f
			);
		}
	}
}
