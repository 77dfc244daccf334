// Stand-in for the engine's render parts: they only keep the values the scripts set. Nothing is
// rendered.
namespace UnityEngine
{
	public class Material : Object
	{
		public Vector2 mainTextureScale = new Vector2(1, 1);
		public Vector2 mainTextureOffset;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();

		internal override Component CloneComponent()
		{
			Renderer copy = (Renderer) base.CloneComponent();
			copy.material = new Material { mainTextureScale = material.mainTextureScale, mainTextureOffset = material.mainTextureOffset };
			return copy;
		}
	}

	public class LineRenderer : Renderer
	{
		readonly Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }

		public Vector3 GetPosition(int index) { return positions[index]; }
	}

	/// <summary>
	/// Alive for its duration after it starts; it starts when added or cloned.
	/// </summary>
	public class ParticleSystem : Component
	{
		public float duration = 1f;
		float startTime = Time.time;

		public bool IsAlive() { return Time.time - startTime < duration; }

		internal override Component CloneComponent()
		{
			ParticleSystem copy = (ParticleSystem) base.CloneComponent();
			copy.startTime = Time.time;
			return copy;
		}
	}
}
