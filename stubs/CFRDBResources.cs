// Stand-in for the record types of Foundation's audit database client (CFRDBResources): plain data classes
// with the members that the auditing parts set, and lists of them.
using System;
using System.Collections.Generic;

namespace ThermoFisher.Foundation.Auditing.CFRDBResources
{
	public class DBEventRecord
	{
		public string DataSetName { get; set; }
		public string ApplicationName { get; set; }
		public string Event { get; set; }
		public string UserResponse { get; set; }
		public string Comments { get; set; }
	}

	public class DBHistoryRecord
	{
		public DateTime DateTime { get; set; }
		public string ComputerName { get; set; }
		public string UserName { get; set; }
		public string UserFullName { get; set; }
		public string ApplicationName { get; set; }
		public string DataSetName { get; set; }
		public string FileName { get; set; }
		public string FilePath { get; set; }
		public string InstanceName { get; set; }
		public string OldRow { get; set; }
		public string NewRow { get; set; }
		public string ChangeType { get; set; }
		public string ItemChanged { get; set; }
		public string OldValue { get; set; }
		public string NewValue { get; set; }
		public string UserData1 { get; set; }
		public string UserData2 { get; set; }
		public string UserData3 { get; set; }
		public string UserData4 { get; set; }
		public string UserData5 { get; set; }
	}

	public class DBFileTrackingRecord
	{
		public DateTime DateTime { get; set; }
		public string ComputerName { get; set; }
		public string UserName { get; set; }
		public string UserFullName { get; set; }
		public string ApplicationName { get; set; }
		public string DataSetName { get; set; }
		public string FileName { get; set; }
		public string FilePath { get; set; }
		public long FileStatusLong { get; set; }
		public string Comments { get; set; }
	}

	public class DBEventCollection : List<DBEventRecord>
	{
	}

	public class DBHistoryCollection : List<DBHistoryRecord>
	{
	}

	public class DBFileTrackingCollection : List<DBFileTrackingRecord>
	{
	}

	public class ThermoXcaliburList : List<object>
	{
	}
}
