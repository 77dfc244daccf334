// Stand-in for the 2D toolkit's text mesh and sprite: they keep the shown text and sprite name.
// Nothing is rendered.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	/// <summary>
	/// The text set from code; it is shown once Commit is called.
	/// </summary>
	public string text;

	public string shownText { get; private set; }

	public void Commit()
	{
		shownText = text;
	}
}

public class tk2dSprite : MonoBehaviour
{
	public string spriteName { get; private set; }

	public void SetSpriteIdByName(string name)
	{
		spriteName = name;
	}
}
