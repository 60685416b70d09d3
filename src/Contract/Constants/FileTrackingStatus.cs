/*
 * File change kinds; declaration order gives Modified the value 1.
 */
namespace ThermoFisher.Xcalibur.Service.Contract.Constants
{
	public enum FileTrackingStatus
	{
		Created,
		Modified,
		Deleted,
	}
}
