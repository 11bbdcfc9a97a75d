/*
 * Adds up frame time and fires OnTimerElapsed once _timePassed reaches Time, then either wraps for
 * another round or, with DestroyOnceDone, destroys its GameObject. After and NextUpdate create a
 * one-shot timer on a new GameObject for a callback.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Jallatia.Autobahn.Generic
{
	public class TimerEvent : MonoBehaviour
	{
		public UnityEvent OnTimerElapsed;
		public float Time = 5f;
		public bool DestroyOnceDone;
		public bool Loop = true;
		private float _timePassed;

		public bool IsRunning()
		{
			return _timePassed < Time;
		}

		private void Update()
		{
			_timePassed += UnityEngine.Time.deltaTime;
			if (IsRunning())
				return;

			if (Loop)
				_timePassed -= Time;

			OnTimerElapsed?.Invoke();
			if (DestroyOnceDone)
				Destroy(gameObject);
		}

		public void Restart()
		{
			_timePassed = 0f;
		}

		public static TimerEvent After(float time, UnityAction callback)
		{
			// The GUID gives each generated GameObject a distinct name.
			var timer = new GameObject("Dynamic timer - " + Guid.NewGuid()).AddComponent<TimerEvent>();
			timer.Time = time;
			timer.DestroyOnceDone = true;
			timer.OnTimerElapsed ??= new UnityEvent();
			timer.OnTimerElapsed.AddListener(callback);
			return timer;
		}

		/// <summary>
		/// Alternative to a coroutine.
		/// </summary>
		public static TimerEvent NextUpdate(UnityAction callback)
		{
			// Waits the current frame's delta plus 0.01 seconds, so the callback fires on a later
			// frame, not necessarily the very next one.
			return After(UnityEngine.Time.deltaTime + 0.01f, callback);
		}
	}
}
