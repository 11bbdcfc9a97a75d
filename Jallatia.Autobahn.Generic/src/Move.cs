/*
 * Picks one random velocity per axis between DirectionMin and DirectionMax in Awake, then
 * translates by it each frame in local space, scaled by frame time.
 */
using UnityEngine;

namespace Jallatia.Autobahn.Generic
{
	public class Move : MonoBehaviour
	{
		public Vector3 DirectionMin;
		public Vector3 DirectionMax;

		private Vector3 _direction;

		private void Awake()
		{
			_direction = new Vector3(
				Random.Range(DirectionMin.x, DirectionMax.x),
				Random.Range(DirectionMin.y, DirectionMax.y),
				Random.Range(DirectionMin.z, DirectionMax.z)
			);
		}

		private void Update()
		{
			transform.Translate(_direction * Time.deltaTime);
		}
	}
}
