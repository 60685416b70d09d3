/*
 * Auditing service contract that hosts take from the composition container. Events, item history
 * and file tracking are queued by the Log methods and written by the matching Commit methods, and
 * the AndCommit forms do both in one call. Results are booleans, with the reason left in the
 * IErrors message. Callers run Initialize first. ApplicationAuditSessionObject hands the
 * underlying session to the security check, which the tests expect to log refusals through it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ThermoFisher.Xcalibur.Service.Contract.Constants;
using ThermoFisher.Xcalibur.Service.Contract.DataModel.Auditing;

namespace ThermoFisher.Xcalibur.Service.Contract
{
	public interface IAuditTrailManager : IErrors, IDisposable
	{
		string DatasetName { get; set; }

		object ApplicationAuditSessionObject { get; }

		bool CompliesWith21CfrPart11();

		bool LogSystemEvent(string events, string useResponse = "", string comment = "");

		bool LogEventRecord(string events, string useResponse = "", string comment = "");

		bool LogEventRecordAndCommit(string events, string useResponse = "", string comment = "");

		/// <summary>
		/// Each tuple is event, user response and comment, in that order.
		/// </summary>
		bool LogEventRecordsAndCommit(IReadOnlyList<Tuple<string, string, string>> records);

		bool LogHistoryRecords(HistoryRecord[] historyRecords);

		bool LogFileTracking(string fullFilename, FileTrackingStatus fileStatus, string comments = "");

		bool LogFileTrackingAndCommit(string fullFilename, FileTrackingStatus fileStatus, string comments = "");

		bool CommitFileTrackingRecords();

		bool CommitHistoryRecords(string fileName = "", string filePath = "");

		bool CommitAll(string fileName = "", string filePath = "");

		bool CommitEvent();

		bool DiscardAllUncommittedRecords();

		HistoryRecord[] ProduceHistoryDiffList(ReadOnlyCollection<AuditItem> oldItems, ReadOnlyCollection<AuditItem> newItems);

		List<string> GetDbDatasetNames();

		void AddNewDataSetsToDb(List<string> studyList);

		/// <summary>
		/// Gets the user name, user full name, computer name, application name and dataset name
		/// of the audit session, one a line.
		/// </summary>
		string GetFileTrackData();

		void Initialize();
	}
}
