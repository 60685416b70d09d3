/*
 * Permission checks for a control id and group, and the signature lists that the tests read after
 * IsAllowed. SetAuditDataSetName ties the checks to a dataset and to an audit session, through
 * which refusals are logged.
 */
namespace ThermoFisher.Xcalibur.Service.Contract
{
	public interface ISecurityCheckProvider : IErrors
	{
		void SetAuditDataSetName(string dataSetName, object appAuditSessionObject);

		bool IsForbidden(uint controlId, uint groupId);

		bool IsAuthorizationTurnedOn();

		bool IsControlDisabled(uint controlId, uint groupId);

		string[] LogOnNameSignatureList();

		string[] FullNameSignatureList();

		string[] TimeSignedList();

		string[] CommentList();

		bool IsAllowed(uint id, uint groupId, string eventType, string appComment, bool showDisallowDialog);

		string GetUserName();

		string GetUserFullName();

		bool IsPermissionIdExist(uint controlId);
	}
}
