/*
 * Result codes of registering an audit session: success or already registered.
 */
namespace ThermoFisher.Xcalibur.Service.Contract.Constants
{
	public enum CFRSessionErrorCode
	{
		LogSessionOk = 0,
		MsgSessionAlreadyRegistered = 1,
	}
}
