/*
 * Declares an empty class with no members.
 */
using System.ComponentModel.Composition;
using ThermoFisher.Foundation.NativeMethods.Win32;

namespace ThermoFisher.Xcalibur.Service.ImplAuditing
{
	public class ImplAuditingSink
	{
	}
}
