namespace TordeRel
{
	/// <summary>
	/// A Button that shows the sprite of its state on its tk2dSprite.
	/// </summary>
	public class SpriteButton : Button
	{
		public string up;
		public string down;
		public string over;
		public string disabled;

		private bool isOver;
		private bool isToggledOn;

		/// <summary>
		/// Holds the pressed look while on.
		/// </summary>
		public void SetToggledOn(bool toggledOn)
		{
			isToggledOn = toggledOn;
			UpdateSpriteIds();
		}

		public void UpdateSpriteIds()
		{
			var sprite = GetComponent<tk2dSprite>();
			if (sprite == null)
				return;
			if (!enabled)
				sprite.SetSpriteIdByName(disabled);
			else if (isToggledOn)
				sprite.SetSpriteIdByName(down);
			else if (isOver)
				sprite.SetSpriteIdByName(over);
			else
				sprite.SetSpriteIdByName(up);
		}

		private void OnEnable()
		{
			UpdateSpriteIds();
		}

		private void OnDisable()
		{
			UpdateSpriteIds();
		}

		protected override void OnMouseEnter()
		{
			isOver = true;
			UpdateSpriteIds();
			base.OnMouseEnter();
		}

		protected override void OnMouseExit()
		{
			isOver = false;
			UpdateSpriteIds();
			base.OnMouseExit();
		}
	}
}
