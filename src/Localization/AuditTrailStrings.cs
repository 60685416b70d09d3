/*
 * Message the tests expect after a failed log-and-commit of events.
 */
namespace ThermoFisher.Xcalibur.Localization
{
	public static class AuditTrailStrings
	{
		public static string AuditFailureWhileLoggingEvents => "Audit failure while logging events.";
	}
}
