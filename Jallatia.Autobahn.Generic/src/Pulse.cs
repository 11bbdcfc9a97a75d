/*
 * Each frame sets local scale between Min and Max by the absolute sine of Time.time times Speed.
 */
using UnityEngine;

namespace Jallatia.Autobahn.Generic
{
	public class Pulse : MonoBehaviour
	{
		public float Speed = 1;
		public Vector3 Min;
		public Vector3 Max;

		private void Update()
		{
			var offset = Max - Min;
			transform.localScale = Min + Mathf.Abs(Mathf.Sin(Time.time * Speed)) * offset;
		}
	}
}
