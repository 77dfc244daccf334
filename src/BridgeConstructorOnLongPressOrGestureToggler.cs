/*
 * Flips the cheat GUI on a long press or custom gesture; turning it on also requires
 * Cheat.Instance.allowGui, turning it off never does.
 */
using TordeRel;
using TordeRel.CheatGui;
using UnityEngine;

public class BridgeConstructorOnLongPressOrGestureToggler : MonoBehaviour
{
	public CheatGui cheatGui;

	void OnCustomGesture(PointCloudGesture gesture)
	{
		_ToggleCheatGui();
	}

	private void OnLongPress()
	{
		_ToggleCheatGui();
	}

	private void _ToggleCheatGui()
	{
		cheatGui.enabled = !cheatGui.enabled && Cheat.Instance.allowGui;
	}

}
