/*
 * Test fixture that points the audit store and security settings environment variables at fresh
 * temporary paths, composes the parts, initializes the manager, and deletes those paths on
 * disposal. The variables are process-wide, so the assembly attribute below runs the tests one at
 * a time; otherwise one host could redirect another host's store in the middle of a test.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using ThermoFisher.Xcalibur.Localization;
using ThermoFisher.Xcalibur.Service.Contract;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ThermoFisher.Xcalibur.Service.ImplAuditing.Tests
{
	/// <summary>
	/// Composes the parts as the host does, with the audit store in a new temporary folder.
	/// </summary>
	public sealed class AuditHost : IDisposable
	{
		private readonly CompositionContainer _container = new CompositionContainer(new AssemblyCatalog(typeof(AuditTrailManager).Assembly));
		private readonly string _securityFile;

		public AuditHost(bool withStore = true, string securitySettings = null)
		{
			// Only a path is chosen here and no folder is made, so a test that later finds the
			// folder shows that Initialize created it.
			Store = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			if (securitySettings != null)
			{
				_securityFile = Store + ".txt";
				File.WriteAllText(_securityFile, securitySettings);
			}
			// With withStore false the store variable is cleared, and without settings the
			// security variable is cleared too, because _securityFile stays null.
			Environment.SetEnvironmentVariable("FOUNDATION_AUDIT_STORE", withStore ? Store : null);
			Environment.SetEnvironmentVariable("FOUNDATION_SECURITY_FILE", _securityFile);
			_container.ComposeExportedValue(AppStrings.ApplicationName);
			Manager = _container.GetExportedValue<IAuditTrailManager>();
			Manager.Initialize();
		}

		public string Store { get; }

		public IAuditTrailManager Manager { get; }

		public ISecurityCheckProvider Security => _container.GetExportedValue<ISecurityCheckProvider>();

		public IAuditingProvider Provider => _container.GetExportedValue<IAuditingProvider>();

		/// <summary>
		/// Gets the records of a store file, each split into its fields.
		/// </summary>
		public string[][] Records(string fileName)
		{
			var path = Path.Combine(Store, fileName);
			// A missing file reads as no records, so a test can assert Empty before anything is
			// committed.
			return File.Exists(path) ? Array.ConvertAll(File.ReadAllLines(path), line => line.Split('\t')) : Array.Empty<string[]>();
		}

		public void Dispose()
		{
			_container.Dispose();
			if (Directory.Exists(Store))
			{
				Directory.Delete(Store, true);
			}
			if (_securityFile != null)
			{
				File.Delete(_securityFile);
			}
		}
	}
}
