/*
 * Lower-level audit session contract under the manager. Its methods return int status codes, which
 * the tests treat as success when 0, and the failure text is fetched afterwards through
 * GetLastDatabaseServiceError. It keeps separate queues for events, history and file tracking,
 * each with its own Add, Commit and Discard, and CommitAll and DiscardAll cover all three. The
 * tests expect LogSystemEvent to reach the store without any commit.
 */
using System;
using System.Collections.Generic;
using ThermoFisher.Xcalibur.Service.Contract.Constants;
using ThermoFisher.Xcalibur.Service.Contract.DataModel.Auditing;

namespace ThermoFisher.Xcalibur.Service.Contract
{
	public interface IAuditingProvider
	{
		string DatasetName { get; set; }

		object ApplicationAuditSessionObject { get; }

		int GetDbDatasetNames(out List<string> names);

		int AddDataSetName(string name);

		/// <summary>
		/// The text comes back through errorMessage; the int result is a status code, not the
		/// message.
		/// </summary>
		int GetLastDatabaseServiceError(ref string errorMessage);

		bool IsDatabaseServiceRunning();

		bool IsServiceRunning(string serviceName, bool start);

		int RegisterAppSession();

		int AddEventRecords(string events, string useResponse = "", string comment = "");

		int AddEventRecords(IReadOnlyList<Tuple<string, string, string>> records);

		int LogSystemEvent(string events, string useResponse = "", string comment = "");

		int AddHistoryRecords(string oldValue, string newValue, string itemChanged, string changeType, string oldRow, string newRow, string userLabel1, string userLabel2, string userLabel3, string userLabel4, string userLabel5);

		int AddHistoryRecords(HistoryRecord[] historyRecords);

		int AddFileTrackingRecord(string fullFilename, FileTrackingStatus fileStatus, string comments = "");

		int CommitEvent();

		int CommitFileTracking();

		int CommitHistory(string fileName, string filePath);

		int CommitAll(string fileName, string filePath);

		int DiscardEvent();

		int DiscardFileTracking();

		int DiscardHistory();

		int DiscardAll();

		IAuditingProvider Clone();

		/// <summary>
		/// Gets the user name, user full name, computer name, application name and dataset name
		/// of the audit session, one a line.
		/// </summary>
		string GetFileTrackData();

		void Initialize();
	}
}
