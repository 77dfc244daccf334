using System;
using UnityEngine;

namespace TordeRel.InAppStore
{
	[Serializable]
	public class InAppStoreProduct
	{
		public string productID;
		public bool purchased;
	}

	/// <summary>
	/// A store that sells the products; it answers through the InAppStore it was given.
	/// </summary>
	public interface IInAppStoreImplementation
	{
		void Initialize(InAppStore store);

		void DeInitialize();

		void Purchase(string productID);
	}

	/// <summary>
	/// The game's store; a subclass picks the implementation in _CreateImplementation.
	/// </summary>
	public abstract class InAppStore : SingletonInitializationBehaviour<InAppStore>
	{
		public static event Action OnProductInfoObtain_Success;
		public static event Action<string> OnProductInfoObtain_Failure;

		public bool disabled;
		public InAppStoreProduct[] products;

		protected IInAppStoreImplementation _implementation;

		protected abstract void _CreateImplementation();

		public virtual bool IsAccessible()
		{
			return !disabled && _implementation != null;
		}

		public static void Initialize()
		{
			if (instance != null && instance._implementation == null)
				instance._CreateImplementation();
		}

		public static void DeInitialize()
		{
			if (instance == null || instance._implementation == null)
				return;
			instance._implementation.DeInitialize();
			instance._implementation = null;
		}

		public static void Purchase(string productID)
		{
			if (instance == null || !instance.IsAccessible())
			{
				Debug.LogWarning("InAppStore: not accessible, cannot purchase " + productID);
				return;
			}
			instance._implementation.Purchase(productID);
		}

		/// <summary>
		/// Called by the implementation once it knows the products, or failed to learn them.
		/// </summary>
		public void ProductInfoObtained(string error)
		{
			if (error == null)
			{
				if (OnProductInfoObtain_Success != null)
					OnProductInfoObtain_Success();
			}
			else if (OnProductInfoObtain_Failure != null)
			{
				OnProductInfoObtain_Failure(error);
			}
		}
	}

	public class DisabledInAppStoreImplementation : IInAppStoreImplementation
	{
		public void Initialize(InAppStore store)
		{
		}

		public void DeInitialize()
		{
		}

		public void Purchase(string productID)
		{
			Debug.Log("InAppStore: disabled, " + productID + " is not sold");
		}
	}

	/// <summary>
	/// A store for development: it knows its products at once and never takes a payment, so a
	/// purchase answers unpaid.
	/// </summary>
	public class DebugInAppStoreImplementation : MonoBehaviour, IInAppStoreImplementation
	{
		public void Initialize(InAppStore store)
		{
			store.ProductInfoObtained(null);
		}

		public void DeInitialize()
		{
		}

		public void Purchase(string productID)
		{
			Debug.Log("InAppStore: purchase of " + productID + " not paid");
		}
	}
}
