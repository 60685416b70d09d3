// Stand-in for the Foundation audit database service (DaltelixDatabaseService) and its client CFRUtility.
// The service runs while the store folder named by FOUNDATION_AUDIT_STORE exists; the store is events.txt,
// history.txt, filetracking.txt and datasets.txt there, a record a line, tab-separated fields, time first.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ThermoFisher.Foundation.Auditing.CFRDBResources;

namespace ThermoFisher.Foundation.Auditing.CFRUtil
{
	public class CFRUtility
	{
		private const string DatabaseServiceName = "DaltelixDatabaseService";
		private const string EventsFile = "events.txt";
		private const string DataSetsFile = "datasets.txt";
		private const string NotRunningError = "The audit database service is not running.";
		private readonly DBEventCollection _events = new DBEventCollection();
		private readonly DBHistoryCollection _history = new DBHistoryCollection();
		private readonly DBFileTrackingCollection _fileTracking = new DBFileTrackingCollection();
		private bool _registered;
		private string _userName;
		private string _userFullName;
		private string _computerName;
		private string _lastError = string.Empty;

		private static string Store => Environment.GetEnvironmentVariable("FOUNDATION_AUDIT_STORE");

		public static bool IsServiceRunning(string serviceName, bool start)
		{
			if (serviceName != DatabaseServiceName)
			{
				return false;
			}
			if (start)
			{
				try
				{
					Directory.CreateDirectory(Store);
				}
				catch (Exception)
				{
					return false;
				}
			}
			return Directory.Exists(Store);
		}

		public bool IsDBServiceRunning() => Directory.Exists(Store);

		public int RegisterAppSession(string computerName, string userName, string userFullName, string applicationName)
		{
			if (!IsDBServiceRunning())
			{
				_lastError = NotRunningError;
				return -1;
			}
			if (_registered)
			{
				return 1;
			}
			_registered = true;
			_userName = userName;
			_userFullName = userFullName;
			_computerName = computerName;
			return 0;
		}

		public int GetLastDBServiceError(ref string errorMessage)
		{
			errorMessage = _lastError;
			return 0;
		}

		public int AddEventRecords(DBEventCollection records, int count) => Run(() => _events.AddRange(records.Take(count)));

		public int AddHistoryRecords(DBHistoryCollection records, int count) => Run(() => _history.AddRange(records.Take(count)));

		public int AddFileTrackingRecord(DBFileTrackingCollection records) => Run(() => _fileTracking.AddRange(records));

		public int LogSystemEvent(DBEventCollection records) => Run(() => WriteEvents(records));

		public int CommitEvent() => Run(CommitEvents);

		public int CommitHistory(string fileName, string filePath) => Run(() => WriteHistory(fileName, filePath));

		public int CommitFileTracking() => Run(WriteFileTracking);

		public int CommitAll(string fileName, string filePath) => Run(() =>
		{
			CommitEvents();
			WriteHistory(fileName, filePath);
			WriteFileTracking();
		});

		public int DiscardEvent()
		{
			_events.Clear();
			return 0;
		}

		public int DiscardHistory()
		{
			_history.Clear();
			return 0;
		}

		public int DiscardFileTracking()
		{
			_fileTracking.Clear();
			return 0;
		}

		public int DiscardAll()
		{
			_events.Clear();
			_history.Clear();
			_fileTracking.Clear();
			return 0;
		}

		public int AddDataSetName(string name) => Run(() =>
		{
			if (!ReadDataSetNames().Contains(name))
			{
				Append(DataSetsFile, new[] { new[] { Time(DateTime.Now), name } });
			}
		});

		public int GetDBDataSetNames(ref long lifeTimeMillisecond, ref ThermoXcaliburList dataSetNames)
		{
			if (!IsReady())
			{
				return -1;
			}
			dataSetNames[0] = ReadDataSetNames();
			return 0;
		}

		private bool IsReady()
		{
			_lastError = !IsDBServiceRunning() ? NotRunningError
				: !_registered ? "No application session is registered." : string.Empty;
			return _lastError.Length == 0;
		}

		private int Run(Action action)
		{
			if (!IsReady())
			{
				return -1;
			}
			action();
			return 0;
		}

		private void WriteEvents(DBEventCollection records)
		{
			var time = Time(DateTime.Now);
			Append(EventsFile, records.Select(r => new[] { time, _userName, _userFullName, _computerName, r.ApplicationName, r.DataSetName, r.Event, r.UserResponse, r.Comments }));
		}

		private void CommitEvents()
		{
			WriteEvents(_events);
			_events.Clear();
		}

		private void WriteHistory(string fileName, string filePath)
		{
			Append("history.txt", _history.Select(r => new[] { Time(r.DateTime), r.UserName, r.UserFullName, r.ComputerName, r.ApplicationName, r.DataSetName, fileName, filePath, r.InstanceName,
				r.ItemChanged, r.ChangeType, r.OldValue, r.NewValue, r.OldRow, r.NewRow, r.UserData1, r.UserData2, r.UserData3, r.UserData4, r.UserData5 }));
			_history.Clear();
		}

		private void WriteFileTracking()
		{
			Append("filetracking.txt", _fileTracking.Select(r => new[] { Time(r.DateTime), r.UserName, r.UserFullName, r.ComputerName, r.ApplicationName, r.DataSetName, r.FileName, r.FilePath, r.FileStatusLong.ToString(), r.Comments }));
			_fileTracking.Clear();
		}

		private static string[] ReadDataSetNames()
		{
			var path = Path.Combine(Store, DataSetsFile);
			return File.Exists(path) ? File.ReadLines(path).Select(line => line.Split('\t')[1]).ToArray() : Array.Empty<string>();
		}

		private static void Append(string fileName, IEnumerable<string[]> records)
		{
			File.AppendAllLines(Path.Combine(Store, fileName), records.Select(fields => string.Join("\t", fields)));
		}

		private static string Time(DateTime time) => time.ToString("yyyy-MM-dd HH:mm:ss");
	}
}
