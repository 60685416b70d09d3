/*
 * Error message state shared by the audit and security services.
 */
namespace ThermoFisher.Xcalibur.Service.Contract
{
	public interface IErrors
	{
		string ErrorMessage { get; set; }

		bool HasError { get; }

		void ClearErrorMessage();
	}
}
