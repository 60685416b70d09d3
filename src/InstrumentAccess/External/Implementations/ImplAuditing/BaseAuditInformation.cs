/*
 * Snapshots the current user name, full name and machine name once, at construction.
 */
using System;
using ThermoFisher.Foundation.NativeMethods.Win32;

namespace ThermoFisher.Xcalibur.Service.ImplAuditing
{
	public class BaseAuditInformation
	{
		public BaseAuditInformation()
		{
			UserName = Environment.UserName;
			UserFullName = Secur32.GetCurrentUserFullName();
			ComputerName = Environment.MachineName;
		}

		public string UserName { get; }
		public string UserFullName { get; }
		public string ComputerName { get; }
	}
}
