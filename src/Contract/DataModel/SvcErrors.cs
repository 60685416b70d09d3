/*
 * Error holder where a null or empty message means no error.
 */
namespace ThermoFisher.Xcalibur.Service.Contract.DataModel
{
	public class SvcErrors : IErrors
	{
		public string ErrorMessage { get; set; } = string.Empty;

		public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

		public void ClearErrorMessage()
		{
			ErrorMessage = string.Empty;
		}
	}
}
