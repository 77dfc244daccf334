using UnityEngine;

namespace TordeRel
{
	/// <summary>
	/// One instance a type: it registers itself on Awake and clears itself on OnDestroy.
	/// </summary>
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
	{
		private static T _instance;

		/// <summary>
		/// Looks the scene up when no instance has woken yet, so an inactive or later one is still
		/// found.
		/// </summary>
		public static T Instance
		{
			get
			{
				if (_instance == null)
					_instance = FindObjectOfType(typeof(T)) as T;
				return _instance;
			}
		}

		public static bool DoesInstanceExist()
		{
			return _instance != null;
		}

		protected virtual void Awake()
		{
			_instance = (T) this;
		}

		protected virtual void OnDestroy()
		{
			if (_instance == this)
				_instance = null;
		}
	}
}
