using System.Collections.Generic;
using UnityEngine.Events;

namespace Jallatia.Autobahn
{
	public static class JallatiaExtensions
	{
		/// <summary>
		/// A random element picked by UnityEngine.Random; default when the list is empty.
		/// </summary>
		public static T Random<T>(this IList<T> list)
		{
			return list.Count == 0 ? default : list[UnityEngine.Random.Range(0, list.Count)];
		}

		/// <summary>
		/// The listener removes itself before its first call runs.
		/// </summary>
		public static void AddListenerOnce(this UnityEvent unityEvent, UnityAction call)
		{
			UnityAction once = null;
			once = () =>
			{
				unityEvent.RemoveListener(once);
				call();
			};
			unityEvent.AddListener(once);
		}

		public static void AddListenerOnce<T>(this UnityEvent<T> unityEvent, UnityAction<T> call)
		{
			UnityAction<T> once = null;
			once = arg =>
			{
				unityEvent.RemoveListener(once);
				call(arg);
			};
			unityEvent.AddListener(once);
		}

		public static string FirstToUpper(this string value)
		{
			return string.IsNullOrEmpty(value) ? value : char.ToUpper(value[0]) + value.Substring(1);
		}
	}
}
