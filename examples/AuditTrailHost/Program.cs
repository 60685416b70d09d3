/*
 * Command-line host that composes the auditing parts from the assembly of AuditTrailManager and
 * registers the first argument as a dataset. It then logs each further argument as an event,
 * commits them, and prints the stored datasets and the security user. The application name is
 * exported into the container before any part is requested, so parts that import a string can be
 * built. The exit code is 1 for missing arguments or an audit error, otherwise 0.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using ThermoFisher.Xcalibur.Localization;
using ThermoFisher.Xcalibur.Service.Contract;
using ThermoFisher.Xcalibur.Service.ImplAuditing;

namespace AuditTrailHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.WriteLine("Usage: AuditTrailHost <dataset name> [event ...]");
				return 1;
			}

			using var container = new CompositionContainer(new AssemblyCatalog(typeof(AuditTrailManager).Assembly));
			container.ComposeExportedValue(AppStrings.ApplicationName);
			var manager = container.GetExportedValue<IAuditTrailManager>();
			manager.Initialize();
			if (manager.HasError)
			{
				return Fail(manager);
			}

			var dataset = args[0];
			manager.DatasetName = dataset;
			manager.AddNewDataSetsToDb(new List<string> { dataset });
			// All stops at the first event that fails to log, and CommitEvent runs only when every
			// event was queued; with no event arguments All is true and an empty commit still
			// runs.
			if (!args.Skip(1).All(events => manager.LogEventRecord(events)) || !manager.CommitEvent())
			{
				return Fail(manager);
			}
			Console.WriteLine("Datasets: " + string.Join(", ", manager.GetDbDatasetNames()));

			// Security is checked after the events are committed, and a failure there only prints
			// its message while the exit code stays 0.
			var security = container.GetExportedValue<ISecurityCheckProvider>();
			if (security.HasError)
			{
				Console.WriteLine(security.ErrorMessage);
				return 0;
			}
			security.SetAuditDataSetName(dataset, manager.ApplicationAuditSessionObject);
			Console.WriteLine($"User: {security.GetUserName()}, authorization on: {security.IsAuthorizationTurnedOn()}");
			return 0;
		}

		private static int Fail(IErrors errors)
		{
			Console.WriteLine(errors.ErrorMessage);
			return 1;
		}
	}
}
