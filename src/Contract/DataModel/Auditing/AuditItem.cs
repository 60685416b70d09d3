/*
 * One item value and its type, compared by ProduceHistoryDiffList.
 */
namespace ThermoFisher.Xcalibur.Service.Contract.DataModel.Auditing
{
	public class AuditItem
	{
		public string Data { get; set; }
		public string ItemChanged { get; set; }
		public string Type { get; set; }
	}
}
