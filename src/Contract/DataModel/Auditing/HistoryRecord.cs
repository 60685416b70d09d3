/*
 * One item change queued for the history audit: its old and new value and row, and its change
 * type.
 */
namespace ThermoFisher.Xcalibur.Service.Contract.DataModel.Auditing
{
	public class HistoryRecord
	{
		public string OldRow { get; set; }
		public string NewRow { get; set; }
		public string OldValue { get; set; }
		public string NewValue { get; set; }
		public string ItemChanged { get; set; }
		public string ChangeType { get; set; }
	}
}
