/*
 * Destroys its GameObject once the frame time summed into Offset exceeds Seconds; a nonzero
 * starting Offset shortens the wait.
 */
using UnityEngine;

namespace Jallatia.Autobahn.Generic
{
	public class DestroyAfter : MonoBehaviour
	{
		public float Seconds = 5f;
		public float Offset;

		private void Update()
		{
			Offset += Time.deltaTime;
			if (Offset > Seconds)
				Destroy(gameObject);
		}
	}
}
