/*
 * Shorter overloads of Get fill in false for right-to-left fixing and 0 for line length, and every
 * overload ends in the localization manager's term lookup.
 */
namespace I2.Loc
{
	public static class ScriptLocalization
	{
		public static string Get( string Term )
		{
			return Get( Term, false, 0 );
		}

		public static string Get( string Term, bool FixForRTL )
		{
			return Get( Term, FixForRTL, 0 );
		}

		public static string Get( string Term, bool FixForRTL, int maxLineLengthForRTL )
		{
			return LocalizationManager.GetTermTranslation( Term, FixForRTL, maxLineLengthForRTL );
		}
	}
}
