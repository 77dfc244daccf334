using UnityEngine;

namespace TordeRel
{
	public class Localizer : SingletonMonoBehaviour<Localizer>
	{
		/// <summary>
		/// Starts as the system language when the inspector leaves it empty.
		/// </summary>
		public string currentLanguage;

		protected override void Awake()
		{
			base.Awake();
			if (string.IsNullOrEmpty(currentLanguage))
				currentLanguage = Application.systemLanguage.ToString();
		}
	}
}
