using UnityEngine;

namespace Jallatia.Autobahn
{
	public static class JallatiaPrefab
	{
		/// <summary>
		/// A prefab asset belongs to no scene, unlike its instances.
		/// </summary>
		public static bool IsPrefab(GameObject gameObject)
		{
			return !gameObject.scene.IsValid();
		}
	}
}
