/*
 * Joins the message and stack trace of an exception and of each inner one, outermost first; a null
 * exception gives an empty string.
 */
using System;
using System.Text;

namespace ThermoFisher.Xcalibur.Framework.Extensions
{
	public static class ExceptionExtensions
	{
		public static string ToMessageAndCompleteStacktrace(this Exception exception)
		{
			var builder = new StringBuilder();
			for (var inner = exception; inner != null; inner = inner.InnerException)
			{
				builder.AppendLine(inner.Message).AppendLine(inner.StackTrace);
			}
			return builder.ToString();
		}
	}
}
