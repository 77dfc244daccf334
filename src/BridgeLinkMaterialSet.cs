/*
 * Serializable pair of materials, MaterialColor and VertexColor, kept together for the inspector.
 */
using TordeRel;
using UnityEngine;

[System.Serializable]
public class BridgeLinkMaterialSet
{
	public Material MaterialColor;
	public Material VertexColor;
}
