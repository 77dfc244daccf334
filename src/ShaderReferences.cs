using System.Collections;
using UnityEngine;

/// <summary>
/// Names the shaders to load before the first scene, one a frame.
/// </summary>
public class ShaderReferences : MonoBehaviour
{
	public string[] shaderNames;

	public IEnumerable LoadShaders()
	{
		foreach (var shaderName in shaderNames)
		{
			Debug.Log("Loading shader " + shaderName);
			yield return null;
		}
	}
}
