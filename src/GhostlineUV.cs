using UnityEngine;

public class GhostlineUV : MonoBehaviour 
{
	float speed = 1;
	
	LineRenderer _line;
	Transform _end;
	
	// Use this for initialization
	void Start () 
	{
		_line = GetComponent<LineRenderer>();
		_end = transform.Find("End");
		
		// scale thge texture to the length of the line
		var textureScale = _line.material.mainTextureScale;
		// One texture repeat per 2 units of length, e.g. a 6-unit line gets a scale of 3.
		textureScale.x = Vector3.Distance(transform.position, _end.position)/2;
		_line.material.mainTextureScale = textureScale;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// At speed 1 the texture scrolls one repeat per second.
		_line.material.mainTextureOffset += new Vector2(1, 0) * Time.deltaTime * speed;	
	}
}
