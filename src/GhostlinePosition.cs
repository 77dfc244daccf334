using UnityEngine;

/// <summary>
/// Runs in edit mode so the line follows its endpoints in the editor too.
/// </summary>
[ExecuteInEditMode]
public class GhostlinePosition : MonoBehaviour 	
{
	LineRenderer _line;
	Transform _end;
	
	// Use this for initialization
	void Start ()
	{
		_line = GetComponent<LineRenderer>();
		// Without an End child only the start point is updated.
		_end = transform.Find("End");
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(_line != null)
		{
			_line.SetPosition(0, transform.position);
			
			if(_end != null)
			{
				_line.SetPosition(1, _end.position);
			}
		}
	}
}
