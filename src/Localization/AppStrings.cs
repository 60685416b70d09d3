/*
 * Fixed user-facing strings: the application name and the message for auditing being unavailable.
 */
namespace ThermoFisher.Xcalibur.Localization
{
	public static class AppStrings
	{
		public static string ApplicationName => "Xcalibur";

		public static string Title21CFRPart11Error => "21 CFR Part 11 auditing is not available.";
	}
}
