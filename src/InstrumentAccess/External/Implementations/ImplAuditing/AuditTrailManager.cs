/*
 * Turns audit calls into a true/false result plus an ErrorMessage. Each public log or commit
 * method wraps a call on the injected IAuditingProvider in a lambda and hands it to
 * ExecuteAuditTrailOperation. That method runs the call only when _isCfr21Part11On is set and the
 * provider reports its database service running, and it reads the provider's last database error
 * when the call returns a nonzero code. Initialize must run first, because it sets the flag, which
 * otherwise stays false. The two event-commit methods instead register a session on a cloned
 * provider and pass true for the flag.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using ThermoFisher.Xcalibur.Framework.Extensions;
using ThermoFisher.Xcalibur.Localization;
using ThermoFisher.Xcalibur.Service.Contract;
using ThermoFisher.Xcalibur.Service.Contract.Constants;
using ThermoFisher.Xcalibur.Service.Contract.DataModel;
using ThermoFisher.Xcalibur.Service.Contract.DataModel.Auditing;

namespace ThermoFisher.Xcalibur.Service.ImplAuditing
{
	/// <summary>
	/// Shared creation policy gives one instance per MEF container, so the compliance flag and
	/// error state are shared by every importer.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(IAuditTrailManager))]
	public class AuditTrailManager : SvcErrors, IAuditTrailManager
	{
		private readonly IAuditingProvider _auditingProvider;
		/// <summary>
		/// Written only by Initialize; until then every call that passes this field to
		/// ExecuteAuditTrailOperation is refused.
		/// </summary>
		private bool _isCfr21Part11On;
		private bool _disposed;

		[ImportingConstructor]
		public AuditTrailManager(IAuditingProvider auditingProvider)
		{
			_auditingProvider = auditingProvider;
		}

		#region IAuditTrailManager Members

		public string DatasetName
		{
			// With no provider the getter yields an empty string and the setter drops the value.
			get => _auditingProvider?.DatasetName ?? string.Empty;
			set
			{
				if (_auditingProvider != null)
				{
					_auditingProvider.DatasetName = value;
				}
			}
		}

		public object ApplicationAuditSessionObject => _auditingProvider?.ApplicationAuditSessionObject;

		public bool CompliesWith21CfrPart11()
		{
			// Checks the named database service through the provider, passing true for its start
			// argument; a null provider or a stopped service sets the compliance error text, and
			// the result is the negation of HasError.
			ErrorMessage = _auditingProvider == null
                ? AppStrings.Title21CFRPart11Error
                : _auditingProvider.IsServiceRunning("DaltelixDatabaseService", true)
					? string.Empty
					: AppStrings.Title21CFRPart11Error;
			return !HasError;
		}

		/// <summary>
		/// Goes through the same guard as the other log methods, so it fails while _isCfr21Part11On
		/// is false.
		/// </summary>
		public bool LogSystemEvent(string events, string useResponse = "", string comment = "")
			=> ExecuteAuditTrailOperation(_auditingProvider, () => _auditingProvider.LogSystemEvent(events, useResponse, comment), _isCfr21Part11On, this);

		public bool LogEventRecord(string events, string useResponse = "", string comment = "")
		{
			return ExecuteAuditTrailOperation(_auditingProvider, () => _auditingProvider.AddEventRecords(events, useResponse, comment), _isCfr21Part11On, this);
		}

		public bool LogEventRecordAndCommit(string events, string useResponse = "", string comment = "")
		{
			// Clone builds a separate provider with a new utility object, so this event gets its
			// own session rather than the shared one.
			var auditProvider = _auditingProvider.Clone();

			var retVal = CFRSessionErrorCode.LogSessionOk;
			// The service check is a static utility call, so it works on the fresh clone before
			// any session exists; a null clone or stopped service ends here with the
			// logging-failure message.
			if (auditProvider?.IsServiceRunning("DaltelixDatabaseService", true) ?? false)
			{
				retVal = (CFRSessionErrorCode)auditProvider.RegisterAppSession();
			}
			else
			{
				ClearErrorMessage();
				ErrorMessage = AuditTrailStrings.AuditFailureWhileLoggingEvents;
				return false;
			}
			//  an already registered session is logged on as well
			if (retVal == CFRSessionErrorCode.LogSessionOk || retVal == CFRSessionErrorCode.MsgSessionAlreadyRegistered)
			{
				// Add and commit are folded into one code: CommitEvent runs only when
				// AddEventRecords returned 0, and a nonzero from either becomes -1. For example,
				// add 0 and commit 3 give -1, and the clone's last error is then read. Passing
				// true bypasses _isCfr21Part11On, so this path works without Initialize.
				return ExecuteAuditTrailOperation(auditProvider, () => auditProvider.AddEventRecords(events, useResponse, comment) == 0 && auditProvider.CommitEvent() == 0 ? 0 : -1, true, this);
			}

			// Any other registration code: the clone's last database error becomes ErrorMessage.
			string errMessage = string.Empty;
			auditProvider.GetLastDatabaseServiceError(ref errMessage);
			ErrorMessage = errMessage;
			return false;
		}

		/// <summary>
		/// Same flow as LogEventRecordAndCommit, but all tuples go into one AddEventRecords call,
		/// each read as event, user response and comment, and one commit covers them all.
		/// </summary>
		public bool LogEventRecordsAndCommit(IReadOnlyList<Tuple<string, string, string>> records)
		{
			var auditProvider = _auditingProvider.Clone();

            var retVal = CFRSessionErrorCode.LogSessionOk;
            if (auditProvider?.IsServiceRunning("DaltelixDatabaseService", true) ?? false)
			{
                retVal = (CFRSessionErrorCode)auditProvider.RegisterAppSession();
			}
			else
			{
                ClearErrorMessage();
                ErrorMessage = AuditTrailStrings.AuditFailureWhileLoggingEvents;
				return false;
			}            
            //  an already registered session is logged on as well
            if (retVal == CFRSessionErrorCode.LogSessionOk || retVal == CFRSessionErrorCode.MsgSessionAlreadyRegistered)
            {
                return ExecuteAuditTrailOperation(auditProvider, () => auditProvider.AddEventRecords(records) == 0 && auditProvider.CommitEvent() == 0 ? 0 : -1, true, this);
            }

            string errMessage = string.Empty;
            auditProvider.GetLastDatabaseServiceError(ref errMessage);
            ErrorMessage = errMessage;
            return false;
        }

		public bool LogHistoryRecords(HistoryRecord[] historyRecords)
		{
			// Null throws, but an empty array returns true at once without touching the flag, the
			// service or ErrorMessage.
			if (historyRecords == null)
			{
				throw new ArgumentNullException(nameof(historyRecords), $"The {nameof(historyRecords)} object cannot be null.");
			}
			if (historyRecords.Length == 0)
			{
				return true;
			}			
            return ExecuteAuditTrailOperation(_auditingProvider, () => _auditingProvider.AddHistoryRecords(historyRecords), _isCfr21Part11On, this);
        }

		public bool LogFileTracking(string fullFilename, FileTrackingStatus fileStatus, string comments = "")
		{
			// Whitespace-only names also throw ArgumentNullException.
			if (string.IsNullOrWhiteSpace(fullFilename))
			{
				throw new ArgumentNullException(nameof(fullFilename), "Full file name cannot be null/empty");
			}

			return ExecuteAuditTrailOperation(_auditingProvider, () => _auditingProvider.AddFileTrackingRecord(fullFilename, fileStatus, comments), _isCfr21Part11On, this);
		}

		public bool LogFileTrackingAndCommit(string fullFilename, FileTrackingStatus fileStatus, string comments = "")
			=> LogFileTracking(fullFilename, fileStatus, comments) && CommitFileTrackingRecords();

		public bool CommitFileTrackingRecords()
		{
			// Like the commit and discard wrappers below, this returns false both when the guard
			// refuses and when the provider returns nonzero.
			return ExecuteAuditTrailOperation(_auditingProvider, () => _auditingProvider.CommitFileTracking(), _isCfr21Part11On, this);
		}

		public bool CommitHistoryRecords(string fileName = "", string filePath = "")
		{
			return ExecuteAuditTrailOperation(_auditingProvider, () => _auditingProvider.CommitHistory(fileName, filePath), _isCfr21Part11On, this);
		}

		public bool CommitAll(string fileName = "", string filePath = "")
		{
			return ExecuteAuditTrailOperation(_auditingProvider, () => _auditingProvider.CommitAll(fileName, filePath), _isCfr21Part11On, this);
		}

		public bool CommitEvent()
		{
			return ExecuteAuditTrailOperation(_auditingProvider, () => _auditingProvider.CommitEvent(), _isCfr21Part11On, this);
		}

		public bool DiscardAllUncommittedRecords()
		{
			return ExecuteAuditTrailOperation(_auditingProvider, () => _auditingProvider.DiscardAll(), _isCfr21Part11On, this);
		}

		/// <summary>
		/// Items are paired by position, so newItems needs at least oldItems.Count entries, and any
		/// extra entries are ignored. Only pairs whose Data differ ordinally yield a record, with
		/// rows set to "NA" and the item and type taken from the new item. For example, old data
		/// "a","b" against new "a","c" gives one record, from "b" to "c".
		/// </summary>
		public HistoryRecord[] ProduceHistoryDiffList(ReadOnlyCollection<AuditItem> oldItems, ReadOnlyCollection<AuditItem> newItems)
		{
			var recordCount = oldItems.Count;
			var historyRecords = new List<HistoryRecord>();
			for (var i = 0; i < recordCount; i++)
			{
				var oldItem = oldItems[i];
				var newItem = newItems[i];

				var oldValue = oldItem.Data;
				var newValue = newItem.Data;

				var histRecord = CreateDefaultHistoryRecord();
				histRecord.OldRow = "NA";
				histRecord.NewRow = "NA";

				if (string.CompareOrdinal(oldValue, newValue) != 0)
				{
					histRecord.OldValue = oldValue;
					histRecord.NewValue = newValue;
					histRecord.ItemChanged = newItem.ItemChanged;
					histRecord.ChangeType = newItem.Type;
					historyRecords.Add(histRecord);
				}
			}

			return historyRecords.ToArray();
		}

		/// <summary>
		/// Only marks the instance disposed; the provider is not disposed here.
		/// </summary>
		public void Dispose()
		{
			if (!_disposed)
			{
				_disposed = true;
			}
		}

		/// <summary>
		/// Returns -1 unless the provider registers a session; any exception becomes ErrorMessage,
		/// which is cleared first.
		/// </summary>
		private int RegisterAppSession()
		{
			int retVal = -1;
			ClearErrorMessage();
			try
			{
				bool isDatabaseServiceRunning = _auditingProvider.IsServiceRunning("DaltelixDatabaseService", true);
				if (_auditingProvider != null && isDatabaseServiceRunning)
				{
					retVal = _auditingProvider.RegisterAppSession();
				}
			}
			catch (Exception ex)
			{
				ErrorMessage = ex.ToMessageAndCompleteStacktrace();
			}
			return retVal;
		}

		/// <summary>
		/// The errors argument receives all messages; every caller here passes this. The result is
		/// the negation of errors.HasError after the run.
		/// </summary>
		private bool ExecuteAuditTrailOperation(IAuditingProvider auditingProvider, Func<int> method, bool isCfr21Part11On, IErrors errors)
		{
			errors.ClearErrorMessage();

			// Each of these three conditions refuses the operation without invoking method.
			if (!isCfr21Part11On || auditingProvider == null || !auditingProvider.IsDatabaseServiceRunning())
			{
                errors.ErrorMessage = AppStrings.Title21CFRPart11Error;
			}
			else
			{
				if (method() != 0)
				{
					var errMessage = string.Empty;
					auditingProvider.GetLastDatabaseServiceError(ref errMessage);
					// Falls back to fixed text when the provider supplies a blank error.
					errors.ErrorMessage = string.IsNullOrWhiteSpace(errMessage) ? "Fail to execute audit operation - unknown error (it may be caused by DB service isn't configured)" : errMessage;
				}
			}

			return !errors.HasError;
		}

		/// <summary>
		/// Every string starts empty, so no field is null when the diff fills only some of them.
		/// </summary>
		private HistoryRecord CreateDefaultHistoryRecord()
		{
			return new HistoryRecord
			{
				OldRow = string.Empty,
				NewRow = string.Empty,
				ChangeType = string.Empty,
				ItemChanged = string.Empty,
				OldValue = string.Empty,
				NewValue = string.Empty,
			};
		}

		public List<string> GetDbDatasetNames()
		{
			var names = new List<string>();
			// With no provider the call is skipped, and the empty list created above is returned.
			_auditingProvider?.GetDbDatasetNames(out names);
			return names;
		}

		/// <summary>
		/// Names are added one by one, and the provider's return codes are discarded.
		/// </summary>
		public void AddNewDataSetsToDb(List<string> studyList)
		{
			if (studyList == null )
			{
				return;
			}

			foreach (var item in studyList)
			{
				_auditingProvider.AddDataSetName(item);
			}
		}

		/// <inheritdoc />
		public string GetFileTrackData()
		{
			return _auditingProvider.GetFileTrackData();
		}

		public void Initialize()
		{
			try
			{
				// The provider must create its utility object before RegisterAppSession uses it.
				_auditingProvider.Initialize();
				var regAppSessionReturnValue = RegisterAppSession();
				// A new session and an already registered one both count as success.
				if (regAppSessionReturnValue != (int)CFRSessionErrorCode.LogSessionOk && regAppSessionReturnValue != (int)CFRSessionErrorCode.MsgSessionAlreadyRegistered)
				{
					var errMessage = string.Empty;
					_auditingProvider.GetLastDatabaseServiceError(ref errMessage);
					ErrorMessage = errMessage;
				}

				//  query db service to check if data audit is ON
				_isCfr21Part11On = CompliesWith21CfrPart11();
			}
			catch (Exception ex)
			{
				// On an exception _isCfr21Part11On keeps its previous value, which is false on the
				// first call.
				ErrorMessage = ex.ToMessageAndCompleteStacktrace();
			}
		}

		#endregion
	}
}
