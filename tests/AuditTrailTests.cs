/*
 * Tests of the composed audit manager and provider against the temporary store. Each test builds
 * its own AuditHost, acts through IAuditTrailManager or IAuditingProvider, and checks the
 * tab-separated records in events.txt, history.txt or filetracking.txt, or the listed datasets.
 * Field positions follow the lists in the comment below, so index 6 is the event text in events
 * and the file name in the other files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ThermoFisher.Xcalibur.Localization;
using ThermoFisher.Xcalibur.Service.Contract;
using ThermoFisher.Xcalibur.Service.Contract.Constants;
using ThermoFisher.Xcalibur.Service.Contract.DataModel.Auditing;
using Xunit;

namespace ThermoFisher.Xcalibur.Service.ImplAuditing.Tests
{
	// Event fields: time, user, full name, computer, application, dataset, event, user response, comment.
	// History and file tracking fields: time, user, full name, computer, application, dataset, file name, ...
	public class AuditTrailTests
	{
		[Fact]
		public void Initialize_StartsTheServiceAndTurnsAuditingOn()
		{
			using var host = new AuditHost();

			Assert.False(host.Manager.HasError, host.Manager.ErrorMessage);
			Assert.True(Directory.Exists(host.Store));
			Assert.True(host.Manager.CompliesWith21CfrPart11());
		}

		[Fact]
		public void LoggedEvents_StandInTheStoreOnceCommitted()
		{
			using var host = new AuditHost();
			host.Manager.DatasetName = "Study1";

			Assert.True(host.Manager.LogEventRecord("Method saved", "OK", "first"));
			Assert.True(host.Manager.LogEventRecord("Sequence started"));
			// Queued events are not in the file before CommitEvent.
			Assert.Empty(host.Records("events.txt"));
			Assert.True(host.Manager.CommitEvent());
			Assert.True(host.Manager.LogEventRecordAndCommit("Run started"));
			Assert.True(host.Manager.LogEventRecordsAndCommit(new[] { Tuple.Create("Run stopped", "Yes", "by user") }));

			var events = host.Records("events.txt");
			// Records stay in the order of logging across the three commits.
			Assert.Equal(new[] { "Method saved", "Sequence started", "Run started", "Run stopped" }, events.Select(fields => fields[6]));
			Assert.Equal(new[] { "OK", "first" }, events[0].Skip(7));
			Assert.Equal(new[] { "Yes", "by user" }, events[3].Skip(7));
			// Every record carries the current user, the exported application name and the dataset
			// set on the manager before logging.
			Assert.All(events, fields => Assert.Equal(new[] { Environment.UserName, "Xcalibur", "Study1" }, new[] { fields[1], fields[4], fields[5] }));
		}

		[Fact]
		public void EventsLoggedOnAnAlreadyRegisteredSession_StandInTheStore()
		{
			using var host = new AuditHost();
			// The proxy forwards every call to the host's provider but returns itself for Clone,
			// so the directly built manager works on a session the host already registered, and
			// logging must still succeed there.
			var provider = DispatchProxy.Create<IAuditingProvider, RegisteredSessionProvider>();
			((RegisteredSessionProvider)provider).Provider = host.Provider;
			var manager = new AuditTrailManager(provider);

			Assert.True(manager.LogEventRecordAndCommit("Run started"));
			Assert.True(manager.LogEventRecordsAndCommit(new[] { Tuple.Create("Run stopped", "", "") }));

			Assert.Equal(new[] { "Run started", "Run stopped" }, host.Records("events.txt").Select(fields => fields[6]));
		}

		[Fact]
		public void LogSystemEvent_WritesAtOnce()
		{
			using var host = new AuditHost();

			// A system event reaches the file with no commit call.
			Assert.True(host.Manager.LogSystemEvent("Instrument connected"));

			Assert.Equal("Instrument connected", host.Records("events.txt").Single()[6]);
		}

		[Fact]
		public void HistoryOfChangedItems_IsCommittedWithTheFile()
		{
			using var host = new AuditHost();
			var oldItems = new[] { Item("5", "Flow"), Item("A", "Column") };
			var newItems = new[] { Item("6", "Flow"), Item("A", "Column") };

			// Only Flow differs between the lists, so a single record comes back, and Column,
			// equal on both sides, yields none; the item's Type becomes the change type.
			var changes = host.Manager.ProduceHistoryDiffList(Array.AsReadOnly(oldItems), Array.AsReadOnly(newItems));
			var change = Assert.Single(changes);
			Assert.Equal(("5", "6", "Flow", "Method"), (change.OldValue, change.NewValue, change.ItemChanged, change.ChangeType));
			Assert.True(host.Manager.LogHistoryRecords(changes));
			// The file name and path are given at commit time and fill those fields of the
			// committed history record.
			Assert.True(host.Manager.CommitHistoryRecords("method.meth", "/data"));

			// file name, path, instance, item, change type, old value, new value, old row, new row
			Assert.Equal(new[] { "method.meth", "/data", "", "Flow", "Method", "5", "6", "NA", "NA" }, host.Records("history.txt").Single().Skip(6).Take(9));
		}

		[Fact]
		public void HistoryRecordOfOneChange_CarriesItsTime()
		{
			using var host = new AuditHost();

			Assert.Equal(0, host.Provider.AddHistoryRecords("1", "2", "Volume", "Method", "NA", "NA", "", "", "", "", ""));
			Assert.Equal(0, host.Provider.CommitHistory("a.meth", "/data"));

			// The time field must parse as a moment within the last minute, so a record added
			// through the provider gets the current time rather than an unset one.
			Assert.InRange(DateTime.Parse(host.Records("history.txt").Single()[0]), DateTime.Now.AddMinutes(-1), DateTime.Now);
		}

		[Fact]
		public void LogFileTrackingAndCommit_WritesFileStatusAndComment()
		{
			using var host = new AuditHost();

			Assert.True(host.Manager.LogFileTrackingAndCommit("/data/run1.raw", FileTrackingStatus.Modified, "edited"));

			var record = host.Records("filetracking.txt").Single();
			// Only run1.raw is stored as the file name, not the full path, and Modified is stored
			// as its number 1.
			Assert.Equal(new[] { "run1.raw", "1", "edited" }, new[] { record[6], record[8], record[9] });
		}

		[Fact]
		public void CommitAll_WritesWhatIsQueuedAndNothingDiscarded()
		{
			using var host = new AuditHost();
			host.Manager.LogEventRecord("Discarded");
			// The later single Kept record proves that the discarded event left the queue.
			Assert.True(host.Manager.DiscardAllUncommittedRecords());

			host.Manager.LogEventRecord("Kept");
			host.Manager.LogHistoryRecords(new[] { new HistoryRecord { OldValue = "1", NewValue = "2", ItemChanged = "Volume" } });
			host.Manager.LogFileTracking("/data/a.raw", FileTrackingStatus.Created);
			// One CommitAll writes all three queues; a.meth is the history file name, while file
			// tracking keeps the name from its own path.
			Assert.True(host.Manager.CommitAll("a.meth", "/data"));

			Assert.Equal("Kept", host.Records("events.txt").Single()[6]);
			Assert.Equal("a.meth", host.Records("history.txt").Single()[6]);
			Assert.Equal("a.raw", host.Records("filetracking.txt").Single()[6]);
		}

		[Fact]
		public void AddedDatasets_AreListed()
		{
			using var host = new AuditHost();

			host.Manager.AddNewDataSetsToDb(new List<string> { "Study1", "Study2" });

			Assert.Equal(new[] { "Study1", "Study2" }, host.Manager.GetDbDatasetNames());
		}

		[Fact]
		public void GetFileTrackData_GivesUserComputerApplicationAndDataset()
		{
			using var host = new AuditHost();
			host.Manager.DatasetName = "Study1";

			var lines = host.Manager.GetFileTrackData().Split('\n');

			Assert.Equal(Environment.UserName, lines[0]);
			Assert.Equal(new[] { Environment.MachineName, "Xcalibur", "Study1" }, lines.Skip(2));
		}

		[Fact]
		public void WithoutAuditStore_AuditingIsNotAvailable()
		{
			using var host = new AuditHost(withStore: false);
			// With no store, Initialize leaves the auditing-unavailable message. LogEventRecord
			// fails and keeps that message, while LogEventRecordAndCommit replaces it with the
			// logging-failure message.
			Assert.Equal(AppStrings.Title21CFRPart11Error, host.Manager.ErrorMessage);

			Assert.False(host.Manager.LogEventRecord("Method saved"));
			Assert.Equal(AppStrings.Title21CFRPart11Error, host.Manager.ErrorMessage);
			Assert.False(host.Manager.LogEventRecordAndCommit("Method saved"));
			Assert.Equal(AuditTrailStrings.AuditFailureWhileLoggingEvents, host.Manager.ErrorMessage);
		}

		[Fact]
		public void MissingRecordsAndFileNames_AreRefused()
		{
			using var host = new AuditHost();

			// A null array and a blank path throw, while an empty array is accepted as success.
			Assert.Throws<ArgumentNullException>(() => host.Manager.LogHistoryRecords(null));
			Assert.Throws<ArgumentNullException>(() => host.Manager.LogFileTracking(" ", FileTrackingStatus.Created));
			Assert.True(host.Manager.LogHistoryRecords(new HistoryRecord[0]));
		}

		/// <summary>
		/// Hands out the host's provider, whose session is already registered, as its own clone.
		/// </summary>
		public class RegisteredSessionProvider : DispatchProxy
		{
			public IAuditingProvider Provider { get; set; }

			/// <summary>
			/// Every interface call arrives here; forwarding goes through reflection, so an
			/// exception from the host provider surfaces wrapped in TargetInvocationException.
			/// </summary>
			protected override object Invoke(MethodInfo targetMethod, object[] args)
				=> targetMethod.Name == nameof(IAuditingProvider.Clone) ? this : targetMethod.Invoke(Provider, args);
		}

		/// <summary>
		/// Every item gets the type Method, which the diff test expects back as the change type.
		/// </summary>
		private static AuditItem Item(string data, string itemChanged) => new AuditItem { Data = data, ItemChanged = itemChanged, Type = "Method" };
	}
}
