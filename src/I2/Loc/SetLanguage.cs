/*
 * Switches the current localization language to the configured one, but only when the localization
 * manager reports having that language.
 */
using UnityEngine;

namespace I2.Loc
{
	[AddComponentMenu( "I2/Localization/SetLanguage" )]
	public class SetLanguage : MonoBehaviour
	{
		public string _Language;

		void OnClick()
		{
			ApplyLanguage();
		}

		public void ApplyLanguage()
		{
			if( LocalizationManager.HasLanguage( _Language, true, true ) )
			{
				LocalizationManager.CurrentLanguage = _Language;
			}
		}
	}
}
