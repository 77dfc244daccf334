namespace TordeRel
{
	/// <summary>
	/// Receives the presses, enters and exits of the Buttons below it.
	/// </summary>
	public abstract class ButtonHandler : InitializationBehaviour
	{
		public virtual void OnButtonPressed(Button button)
		{
		}

		public virtual void OnButtonEntered(Button button)
		{
		}

		public virtual void OnButtonExited(Button button)
		{
		}
	}
}
