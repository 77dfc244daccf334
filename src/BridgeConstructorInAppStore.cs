/*
 * Chooses the store backend when the base store asks for one. A disabled store gets a disabled
 * implementation. Every other path, including the editor, the flag and the fallback, ends in the
 * debug component on this game object.
 */
using UnityEngine;

using TordeRel.InAppStore;

public class BridgeConstructorInAppStore : InAppStore
{
	public enum AndroidInAppBillingPlugin
	{
		None,
		Google,
		Amazon,
		Samsung, 
		Fortumo,
		Pixtel
	}

	public AndroidInAppBillingPlugin primaryPaymentProvider = AndroidInAppBillingPlugin.Google;
	public AndroidInAppBillingPlugin secondaryPaymentProvider;
	public bool useDebugImplementation;

	protected override void _CreateImplementation()
	{
		if (disabled)
		{
			_implementation = new DisabledInAppStoreImplementation();
			_implementation.Initialize(null);
			return;
		}
		
		if (useDebugImplementation)
		{
			InitializeDebugImplementation();
			return;
		}

		if (Application.isEditor)
		{
			InitializeDebugImplementation();
			return;
		}


		InitializeDebugImplementation();
	}


	private void InitializeDebugImplementation()
	{
		// Set here so IsAccessible reports true even when only the editor or fallback path chose
		// this backend.
		useDebugImplementation = true;
		_implementation = gameObject.GetComponent<DebugInAppStoreImplementation>();
		_implementation.Initialize(this);
	}


	public override bool IsAccessible()
	{
		return useDebugImplementation || base.IsAccessible();
	}
}
