// Stand-in for Foundation security (FinSSClientLibrary.SecurityCheck); no sign-in or dialog is rebuilt.
// The permissions come from the settings file named by FOUNDATION_SECURITY_FILE (sample: security.txt):
// "authorization on|off" and "<permission id> allowed|disabled|forbidden|signature" lines. A refusal goes
// to standard error in place of the dialog, and the current user signs in place of the signature dialog.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ThermoFisher.Foundation.Auditing.CFRDBResources;
using ThermoFisher.Foundation.Auditing.CFRUtil;
using ThermoFisher.Foundation.NativeMethods.Win32;

namespace ThermoFisher.Foundation.Auditing.FinSSClientLibrary
{
	public class SecurityCheck
	{
		private readonly Dictionary<uint, string> _states = new Dictionary<uint, string>();
		private readonly bool _authorizationOn;
		private readonly string _applicationName;
		private string _dataSetName;
		private CFRUtility _auditSession;
		private string[] _lastSignature;

		public SecurityCheck(string applicationName)
		{
			var settingsFile = Environment.GetEnvironmentVariable("FOUNDATION_SECURITY_FILE");
			if (!File.Exists(settingsFile))
			{
				throw new COMException("Foundation security is not installed.");
			}
			_applicationName = applicationName;
			foreach (var fields in File.ReadLines(settingsFile).Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(fields => fields.Length == 2))
			{
				if (fields[0] == "authorization")
				{
					_authorizationOn = fields[1] == "on";
				}
				else
				{
					_states[uint.Parse(fields[0])] = fields[1];
				}
			}
		}

		public static string UserName() => Environment.UserName;

		public static string FullName() => Secur32.GetCurrentUserFullName();

		public void SetAuditDataSetName(string dataSetName, object appAuditSessionObject)
		{
			_dataSetName = dataSetName;
			_auditSession = appAuditSessionObject as CFRUtility;
		}

		public bool IsPermissionIdExist(uint id, uint groupId) => _states.ContainsKey(id);

		public bool IsAuthorizationTurnedOn() => _authorizationOn;

		public bool IsForbidden(uint id, uint groupId) => HasState(id, "forbidden");

		public bool IsControlDisabled(uint id, uint groupId) => HasState(id, "disabled");

		public bool IsAllowed(uint id, uint groupId, string eventType, string appComment, bool showDisallowDialog)
		{
			_lastSignature = null;
			if (IsForbidden(id, groupId))
			{
				if (showDisallowDialog)
				{
					Console.Error.WriteLine($"{UserName()} is not allowed to do this: {eventType}");
				}
				var attempt = new DBEventRecord { DataSetName = _dataSetName, ApplicationName = _applicationName, Event = eventType, UserResponse = "Not allowed", Comments = appComment };
				_auditSession?.LogSystemEvent(new DBEventCollection { attempt });
				return false;
			}
			if (HasState(id, "signature"))
			{
				_lastSignature = new[] { UserName(), FullName(), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), appComment };
			}
			return true;
		}

		public string[] LogOnNameSignatureList() => Signatures(0);

		public string[] FullNameSignatureList() => Signatures(1);

		public string[] TimeSignedList() => Signatures(2);

		public string[] CommentList() => Signatures(3);

		private bool HasState(uint id, string state) => _authorizationOn && _states.TryGetValue(id, out var idState) && idState == state;

		private string[] Signatures(int field) => _lastSignature == null ? Array.Empty<string>() : new[] { _lastSignature[field] };
	}
}
