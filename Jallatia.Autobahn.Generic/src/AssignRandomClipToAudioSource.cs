/*
 * Assigns a random entry of Clips to an AudioSource and optionally plays it, on Awake, on enable,
 * or whenever Reassign is called, and can stop playback on disable. Awake falls back to an
 * AudioSource on the same GameObject when Source is unassigned.
 */
using UnityEngine;

namespace Jallatia.Autobahn.Generic
{
	public class AssignRandomClipToAudioSource : MonoBehaviour
	{
		public bool PlayAfterAssigning = true;
		public bool ReassignOnAwake = true;
		public bool ReassignOnEnable;
		public bool StopOnDisable;

		public AudioClip[] Clips;
		public AudioSource Source;

		private void Awake()
		{
			if (!Source)
				Source = GetComponent<AudioSource>();
			if (ReassignOnAwake)
				Reassign();
		}

		private void OnEnable()
		{
			if (ReassignOnEnable)
				Reassign();
		}

		private void OnDisable()
		{
			if (StopOnDisable && Source)
				Source.Stop();
		}

		public void Reassign()
		{
			if (Source && Clips != null && Clips.Length > 0)
				Source.clip = Clips[Random.Range(0, Clips.Length)];
			// When Clips is null or empty the current clip stays on the source and is still played
			// if PlayAfterAssigning is set.
			if (Source && PlayAfterAssigning)
				Source.Play();
		}
	}
}
