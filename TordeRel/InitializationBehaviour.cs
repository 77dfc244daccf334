using System.Collections;
using System.Collections.Generic;
using TordeRel.Coroutines;
using UnityEngine;

namespace TordeRel
{
	/// <summary>
	/// A behaviour that initializes itself in the coroutine AwakeEx and tells those that use it as
	/// a service when it changes.
	/// </summary>
	public abstract class InitializationBehaviour : MonoBehaviour
	{
		private bool _isInitialized;
		private readonly List<InitializationBehaviour> _dependents = new List<InitializationBehaviour>();

		protected virtual void Awake()
		{
			StartCoroutine(_Initialize());
		}

		private IEnumerable _Initialize()
		{
			yield return AwakeEx();
			_isInitialized = true;
			OnServiceChanged();
		}

		protected virtual IEnumerable AwakeEx()
		{
			yield break;
		}

		public bool IsInitialized()
		{
			return _isInitialized;
		}

		protected virtual void OnDestroy()
		{
			OnDestroyEx();
		}

		protected virtual void OnDestroyEx()
		{
		}

		/// <summary>
		/// Called once when initialized and again whenever a service got with GetService changes.
		/// </summary>
		protected virtual void OnServiceChanged()
		{
		}

		/// <summary>
		/// Tells every initialized behaviour that got this one with GetService that it changed.
		/// </summary>
		public void SetChanged()
		{
			foreach (var dependent in _dependents.ToArray())
				if (dependent != null && dependent.IsInitialized())
					dependent.OnServiceChanged();
		}

		/// <summary>
		/// Waits for each of the routines in turn until all have ended.
		/// </summary>
		public static IEnumerable WaitAll(params IEnumerable[] routines)
		{
			foreach (var routine in routines)
				yield return routine;
		}

		/// <summary>
		/// Assigns the scene's T at once; the returned routine waits until it is initialized.
		/// </summary>
		protected IEnumerable GetService<T>(out T service) where T : InitializationBehaviour
		{
			service = FindObjectOfType(typeof(T)) as T;
			if (service == null)
				Debug.LogError(name + ": service " + typeof(T).Name + " not found", this);
			else
				service._dependents.Add(this);
			return _WaitForService(service);
		}

		private static IEnumerable _WaitForService(InitializationBehaviour service)
		{
			while (service != null && !service.IsInitialized())
				yield return null;
		}

		/// <summary>
		/// Waits until the running Sync of the behaviour has ended.
		/// </summary>
		public static IEnumerable WaitForServiceSync(SyncInitializationBehaviour service)
		{
			while (service.SyncState == CustomCoroutines.SyncState.Running)
				yield return null;
		}

		public Coroutine StartCoroutine(IEnumerable routine)
		{
			return StartCoroutine(CustomCoroutines.Run(routine));
		}
	}

	public abstract class SingletonInitializationBehaviour<T> : InitializationBehaviour where T : SingletonInitializationBehaviour<T>
	{
		private static T _instance;

		public static T instance
		{
			get
			{
				if (_instance == null)
					_instance = FindObjectOfType(typeof(T)) as T;
				return _instance;
			}
		}

		public static bool DoesSingletonInstanceExist()
		{
			return _instance != null;
		}

		protected override void Awake()
		{
			_instance = (T) this;
			base.Awake();
		}

		protected override void OnDestroy()
		{
			if (_instance == this)
				_instance = null;
			base.OnDestroy();
		}
	}

	/// <summary>
	/// A behaviour whose Sync routine is started on request and runs once at a time.
	/// </summary>
	public abstract class SyncInitializationBehaviour : InitializationBehaviour
	{
		public CustomCoroutines.SyncState SyncState { get; private set; }

		public void StartSyncronization(CustomCoroutines.SyncMode mode)
		{
			if (SyncState == CustomCoroutines.SyncState.Running)
				return;
			SyncState = CustomCoroutines.SyncState.Running;
			StartCoroutine(_RunSync(mode));
		}

		private IEnumerable _RunSync(CustomCoroutines.SyncMode mode)
		{
			try
			{
				yield return Sync(mode);
			}
			finally
			{
				SyncState = CustomCoroutines.SyncState.Idle;
			}
		}

		protected abstract IEnumerable Sync(CustomCoroutines.SyncMode mode);
	}
}
