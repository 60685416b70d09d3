/*
 * Adapts the CFRUtility audit API to IAuditingProvider. Each call builds the utility's record
 * collections from plain strings, stamps them with the user, full name, computer, application and
 * dataset captured at construction, and returns the utility's integer code. Construction only
 * records identity; Initialize creates the utility object, and until then each call that needs it
 * returns -1, false or a fallback message. Clone yields a separate, initialized instance with the
 * same identity and dataset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using ThermoFisher.Foundation.Auditing.CFRUtil;
using ThermoFisher.Xcalibur.Service.Contract;
using ThermoFisher.Xcalibur.Service.Contract.Constants;
using ThermoFisher.Xcalibur.Service.Contract.DataModel.Auditing;
using DBItems = ThermoFisher.Foundation.Auditing.CFRDBResources;

namespace ThermoFisher.Xcalibur.Service.ImplAuditing
{
	[ExcludeFromCodeCoverage]
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(IAuditingProvider))]
	public class AuditingProvider : IAuditingProvider
	{
		private BaseAuditInformation _baseAuditInformation;
		private CFRUtility _cfrUtility;
		private string _userName;
		private string _computerName;
		private string _userFullName;
		private string _appName;

		/// <summary>
		/// The public constructor snapshots the current identity through a new
		/// BaseAuditInformation; the private one lets Clone reuse an existing snapshot.
		/// </summary>
		[ImportingConstructor]
		public AuditingProvider(string applicationName, string datasetName) : this(applicationName, datasetName, new BaseAuditInformation())
		{
			//	no code. for MEF import
		}

		private AuditingProvider(string applicationName, string datasetName, BaseAuditInformation baseAuditInformation)
		{
			Initialization(applicationName, datasetName, baseAuditInformation);
		}

		/// <summary>
		/// Read each time a record is built, so a change affects only records built afterwards.
		/// </summary>
		public string DatasetName { get; set; }

		/// <summary>
		/// Null until Initialize runs.
		/// </summary>
		public object ApplicationAuditSessionObject => _cfrUtility;

		public int GetDbDatasetNames(out List<string> names)
		{
			names = new List<string>();
			// One null slot, which the utility fills by reference; if it stays null, names stays
			// empty. Without a utility the result is -1 and an empty list, and lifeTimeMillisecond
			// is not used afterwards.
			var dsNames = new DBItems.ThermoXcaliburList {null};

			long lifeTimeMillisecond = 0;
			int retVal = -1;
			if (_cfrUtility != null)
			{
				retVal = _cfrUtility.GetDBDataSetNames(ref lifeTimeMillisecond, ref dsNames);
			}
			if (dsNames[0] != null)
			{
				// The filled slot is cast straight to string[].
				foreach (var item in (string[])dsNames[0])
				{
					names.Add(item);
				}
			}
			return retVal;
		}

		public int AddDataSetName(string name) => _cfrUtility?.AddDataSetName(name) ?? -1;

		public int GetLastDatabaseServiceError(ref string errorMessage) 
		{
			if (_cfrUtility != null)
			{
				return _cfrUtility.GetLastDBServiceError(ref errorMessage);
			}
			// Without a utility object there is no service to ask, so a fixed message and -1 are
			// returned.
			errorMessage = "Not able to connect to Auditing service";
			return -1;
		}

		public bool IsDatabaseServiceRunning() => _cfrUtility?.IsDBServiceRunning() ?? false;

		/// <summary>
		/// A static call independent of _cfrUtility, so it works before Initialize.
		/// </summary>
		public bool IsServiceRunning(string serviceName, bool start) => CFRUtility.IsServiceRunning(serviceName, start);

		public int RegisterAppSession() => _cfrUtility?.RegisterAppSession(_computerName, _userName, _userFullName,_appName) ?? -1;

		public int AddEventRecords(string events, string useResponse = "", string comment = "")
		{
			// Wraps the single event in a one-record collection and passes its count, which is 1.
			var eventCollection = CreateDbEventCollection(events, useResponse, comment);
			return _cfrUtility?.AddEventRecords(eventCollection, eventCollection.Count) ?? -1;
		}

		public int AddEventRecords(IReadOnlyList<Tuple<string, string, string>> records)
		{
			var eventCollection = CreateDbEventCollection(records);

            return _cfrUtility?.AddEventRecords(eventCollection, eventCollection.Count) ?? -1;
        }
		public int LogSystemEvent(string events, string useResponse = "", string comment = "")
		{
			var eventCollection = CreateDbEventCollection(events, useResponse, comment);
            return _cfrUtility?.LogSystemEvent(eventCollection) ?? -1;
		}

		/// <summary>
		/// Null fields become empty strings, blank user labels become empty, and the record is
		/// stamped with local time and the captured identity.
		/// </summary>
		public int AddHistoryRecords(string oldValue, string newValue, string itemChanged, string changeType, string oldRow, string newRow, string userLabel1, string userLabel2, string userLabel3, string userLabel4, string userLabel5)
		{
			var historyCollection = new DBItems.DBHistoryCollection();
			DBItems.DBHistoryRecord history = new DBItems.DBHistoryRecord
			{
				DateTime = DateTime.Now,
				ItemChanged = itemChanged ?? string.Empty,
				ChangeType = changeType ?? string.Empty,
				OldValue = oldValue ?? string.Empty,
				NewValue = newValue ?? string.Empty,
				OldRow = oldRow ?? string.Empty,
				NewRow = newRow ?? string.Empty,
				ComputerName = _computerName ?? string.Empty,
				UserName = _userName ?? string.Empty,
				UserFullName = _userFullName ?? string.Empty,
				ApplicationName = _appName ?? string.Empty,
				DataSetName = DatasetName ?? string.Empty,
				UserData1 = string.IsNullOrWhiteSpace(userLabel1) ? string.Empty : userLabel1,
                UserData2 = string.IsNullOrWhiteSpace(userLabel2) ? string.Empty : userLabel2,
                UserData3 = string.IsNullOrWhiteSpace(userLabel3) ? string.Empty : userLabel3,
                UserData4 = string.IsNullOrWhiteSpace(userLabel4) ? string.Empty : userLabel4,
                UserData5 = string.IsNullOrWhiteSpace(userLabel5) ? string.Empty : userLabel5,
			};

			historyCollection.Add(history);
			return _cfrUtility?.AddHistoryRecords(historyCollection, historyCollection.Count) ?? -1;
		}

		public int AddHistoryRecords(HistoryRecord[] historyRecords)
		{
			var trHistRecords = new DBItems.DBHistoryCollection();
			var count = historyRecords.Length;
			for (var i = 0; i < count; i++)
			{
				// Null entries are skipped, so the count passed matches the collection: entries a,
				// null and b give 2. The array itself must not be null.
				if (historyRecords[i] != null)
				{
					var record = historyRecords[i];
					var myRecord = CreateDefaultDbHistoryRecord();
					myRecord.OldRow = record.OldRow;
					myRecord.NewRow = record.NewRow;
					myRecord.OldValue = record.OldValue ?? string.Empty;
					myRecord.NewValue = record.NewValue ?? string.Empty;
					myRecord.ItemChanged = record.ItemChanged ?? string.Empty;
					myRecord.ChangeType = record.ChangeType ?? string.Empty;
					trHistRecords.Add(myRecord);
				}
			}

			return _cfrUtility?.AddHistoryRecords(trHistRecords, trHistRecords.Count) ?? -1;
		}

		public int AddFileTrackingRecord(string fullFilename, FileTrackingStatus fileStatus, string comments = "")
		{
			var records = new DBItems.DBFileTrackingCollection();
			var record = new DBItems.DBFileTrackingRecord();
			record.UserName = _userName;
			record.UserFullName = _userFullName;
			record.ComputerName = _computerName;
			record.ApplicationName = _appName;
			record.DataSetName = DatasetName;
			// For example, a full name of C:\data\run1.raw gives the name run1.raw and the path
			// C:\data\ with the trailing backslash added.
			record.FileName = Path.GetFileName(fullFilename);
			record.FilePath = Path.GetDirectoryName(fullFilename) + "\\";
			record.DateTime = DateTime.Now;
			// The status enum is stored as its numeric value.
			record.FileStatusLong = (long)fileStatus;
			record.Comments = string.IsNullOrWhiteSpace(comments) ? string.Empty : comments;
			records.Add(record);
			return _cfrUtility?.AddFileTrackingRecord(records) ?? -1;
		}

		/// <summary>
		/// These commit and discard methods forward directly and return -1 when no utility exists.
		/// </summary>
		public int CommitEvent() => _cfrUtility?.CommitEvent() ?? -1;

		public int CommitFileTracking() => _cfrUtility?.CommitFileTracking() ?? -1;

		public int CommitHistory(string fileName, string filePath) => _cfrUtility?.CommitHistory(fileName, filePath) ?? -1;

		public int CommitAll(string fileName, string filePath) => _cfrUtility?.CommitAll(fileName, filePath) ?? -1;

		public int DiscardEvent() => _cfrUtility?.DiscardEvent() ?? -1;

		public int DiscardFileTracking() => _cfrUtility?.DiscardFileTracking() ?? -1;

		public int DiscardHistory() => _cfrUtility?.DiscardHistory() ?? -1;

		public int DiscardAll() => _cfrUtility?.DiscardAll() ?? -1;

		public IAuditingProvider Clone()
		{
			// Passes the same identity snapshot, application and current dataset, then
			// initializes, so the copy has its own utility object.
			var result = new AuditingProvider(_appName, DatasetName, _baseAuditInformation);
			result.Initialize();
			return result;
		}

		/// <summary>
		/// Builds a single record with only dataset, application, event, response and comment set;
		/// identity fields and time are not set here.
		/// </summary>
		private DBItems.DBEventCollection CreateDbEventCollection(string events, string useResponse, string comment)
		{
			var record = new DBItems.DBEventRecord();
			var eventCollection = new DBItems.DBEventCollection();

			record.DataSetName = DatasetName;
			record.ApplicationName = _appName;
			record.Event = events;
			record.UserResponse = useResponse;
            record.Comments = comment;
            eventCollection.Add(record);
			return eventCollection;
		}

		/// <summary>
		/// Item1 becomes the event, Item2 the user response and Item3 the comment; an empty list
		/// gives an empty collection.
		/// </summary>
		private DBItems.DBEventCollection CreateDbEventCollection(IReadOnlyList<Tuple<string, string, string>> records)
		{
			var eventCollection = new DBItems.DBEventCollection();
			foreach (var record in records)
			{
				var r = new DBItems.DBEventRecord
				{
					DataSetName = DatasetName,
					ApplicationName = _appName,
					Event = record.Item1,
					UserResponse = record.Item2,
					Comments = record.Item3
				};
                eventCollection.Add(r);
			}
			return eventCollection;
		}

		/// <summary>
		/// Every string starts empty and the time is local now, so callers overwrite only the
		/// fields they have.
		/// </summary>
		private DBItems.DBHistoryRecord CreateDefaultDbHistoryRecord()
		{
			var history = new DBItems.DBHistoryRecord
			{
				DateTime = DateTime.Now,
				ComputerName = _computerName,
				UserName = _userName,
				UserFullName = _userFullName,
				ApplicationName = _appName,
				DataSetName = DatasetName,
                FileName = string.Empty,
				FilePath = string.Empty,
				InstanceName = string.Empty,
				OldRow = string.Empty,
				NewRow = string.Empty,
				ChangeType = string.Empty,
				ItemChanged = string.Empty,
				OldValue = string.Empty,
				NewValue = string.Empty,
				UserData1 = string.Empty,
				UserData2 = string.Empty,
				UserData3 = string.Empty,
				UserData4 = string.Empty,
				UserData5 = string.Empty,
			};
			return history;
		}

		/// <inheritdoc />
		public string GetFileTrackData()
		{
			// Joins five values on separate lines, then replaces CRLF with LF, so the result uses
			// bare LF line breaks even where Environment.NewLine is CRLF.
			return (_userName + Environment.NewLine + _userFullName + Environment.NewLine + _computerName + Environment.NewLine + _appName + Environment.NewLine + DatasetName).Replace("\r\n", "\n");
		}

		/// <summary>
		/// Nulls become empty strings, and a null snapshot is tolerated.
		/// </summary>
		private void Initialization(string applicationName, string datasetName, BaseAuditInformation baseAuditInformation)
		{
			_baseAuditInformation = baseAuditInformation;
			_userName = _baseAuditInformation?.UserName ?? string.Empty;
			_userFullName = _baseAuditInformation?.UserFullName ?? string.Empty;
			_computerName = _baseAuditInformation?.ComputerName ?? string.Empty;
			_appName = applicationName ?? string.Empty;
			DatasetName = datasetName ?? string.Empty;
		}

		/// <summary>
		/// Replaces any existing utility object; Clone relies on this to give each copy its own.
		/// </summary>
		public void Initialize()
		{
			_cfrUtility = new CFRUtility();
		}
	}
}
