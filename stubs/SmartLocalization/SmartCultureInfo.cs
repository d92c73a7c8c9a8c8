// Stand-in for Smart Localization (SmartLocalization.SmartCultureInfo): one supported culture.
namespace SmartLocalization
{
	/// <summary>
	/// Lacks englishName and isRightToLeft, which the real class also has.
	/// </summary>
	public class SmartCultureInfo
	{
		public string languageCode;
		public string nativeName;
	}
}
