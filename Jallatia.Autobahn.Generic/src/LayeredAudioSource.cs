/*
 * Pools instances of Prefab parented under this transform, returning the first whose AudioSource
 * is not playing, or instantiating and adding a new one so overlapping sounds each get a source.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jallatia.Autobahn.Generic
{
	public class LayeredAudioSource : MonoBehaviour
	{
		public AssignRandomClipToAudioSource Prefab;

		private readonly List<AssignRandomClipToAudioSource> _pool = new List<AssignRandomClipToAudioSource>();

		public AssignRandomClipToAudioSource GetOrCreate()
		{
			foreach (var element in _pool)
			{
				if (!element.Source.isPlaying)
					return element;
			}
			var layerAudioSource = Instantiate(Prefab,  transform);
			_pool.Add(layerAudioSource);
			return layerAudioSource;
		}
	}
}
