using UnityEngine;

namespace TordeRel
{
	/// <summary>
	/// Hands the engine's mouse messages on to the nearest ButtonHandler above it; a disabled
	/// button hands on nothing.
	/// </summary>
	public class Button : MonoBehaviour
	{
		protected virtual void OnMouseUpAsButton()
		{
			var handler = GetHandler();
			if (handler != null)
				handler.OnButtonPressed(this);
		}

		protected virtual void OnMouseEnter()
		{
			var handler = GetHandler();
			if (handler != null)
				handler.OnButtonEntered(this);
		}

		protected virtual void OnMouseExit()
		{
			var handler = GetHandler();
			if (handler != null)
				handler.OnButtonExited(this);
		}

		private ButtonHandler GetHandler()
		{
			if (!enabled)
				return null;
			return GetComponentInParent<ButtonHandler>();
		}
	}
}
