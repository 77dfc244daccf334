using System;
using UnityEngine;
using TordeRel;

[Serializable]
public class VehicleSpecs
{
	public GameObject Prefab;

	/// <summary>
	/// Mass of the vehicle in kg.
	/// </summary>
	public float Mass = 1f;

	/// <summary>
	/// Offset of the starting position of the vehilce from the start of the bridge
	/// </summary>
	public Vector2 StartPosOffset = new Vector2(0f, 0f);
}
