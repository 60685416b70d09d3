// Stand-in for the Windows call behind Secur32.GetCurrentUserFullName: the full name of the current user,
// read from the comment field of its /etc/passwd line, up to the first comma; empty when there is none.
using System;
using System.IO;
using System.Linq;

namespace ThermoFisher.Foundation.NativeMethods.Win32
{
	public static class Secur32
	{
		private const string PasswordFile = "/etc/passwd";

		public static string GetCurrentUserFullName()
		{
			var fields = File.Exists(PasswordFile)
				? File.ReadLines(PasswordFile).Select(line => line.Split(':')).FirstOrDefault(entry => entry.Length > 4 && entry[0] == Environment.UserName)
				: null;
			return fields?[4].Split(',')[0] ?? string.Empty;
		}
	}
}
