/*
 * Exposes a SecurityCheck instance as a single shared ISecurityCheckProvider export. The
 * constructor builds that instance and, if building fails, records an error message instead and
 * leaves the instance null. Most members simply forward to the instance. The user-name members
 * call static SecurityCheck members instead.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using ThermoFisher.Foundation.Auditing.FinSSClientLibrary;
using ThermoFisher.Xcalibur.Framework.Extensions;
using ThermoFisher.Xcalibur.Localization;
using ThermoFisher.Xcalibur.Service.Contract;
using ThermoFisher.Xcalibur.Service.Contract.DataModel;

namespace ThermoFisher.Xcalibur.Service.ImplAuditing
{
    [ExcludeFromCodeCoverage]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(ISecurityCheckProvider))]
    public class SecurityCheckProvider : SvcErrors, ISecurityCheckProvider
    {
        /// <summary>
        /// Stays null if the constructor's SecurityCheck creation throws; ErrorMessage holds the
        /// reason in that case.
        /// </summary>
        private readonly SecurityCheck _securityCheck;

        #region public methods       

        public SecurityCheckProvider()
        {
            try
            {
                _securityCheck = new SecurityCheck(AppStrings.ApplicationName);
            }
            catch (COMException)
            {
                ErrorMessage = AppStrings.Title21CFRPart11Error;
            }
            catch (Exception e)
            {
                // Any other failure keeps the full message and stack trace for diagnosis.
                ErrorMessage = e.ToMessageAndCompleteStacktrace();
            }
        }

        /// <summary>
        /// Sets the name of the dataset to be associated with the next audit trail.
        /// </summary>
        public void SetAuditDataSetName(string dataSetName, object appAuditSessionObject)
        {
            _securityCheck.SetAuditDataSetName(dataSetName, appAuditSessionObject);
        }

        public bool IsForbidden(uint controlId, uint groupId)
        {
            // The groupId argument is not forwarded; group 0 is always passed.
            return _securityCheck.IsForbidden(controlId, 0u);
        }

        public bool IsAuthorizationTurnedOn()
        {
            return _securityCheck.IsAuthorizationTurnedOn();
        }

        public bool IsControlDisabled(uint controlId, uint groupId)
        {
            // As in IsForbidden, group 0 is passed regardless of groupId.
            return _securityCheck.IsControlDisabled(controlId, 0u);
        }

        public string[] LogOnNameSignatureList()
        {
            return _securityCheck.LogOnNameSignatureList();
        }

        public string[] FullNameSignatureList()
        {
            return _securityCheck.FullNameSignatureList();
        }

        public string[] TimeSignedList()
        {
            return _securityCheck.TimeSignedList();
        }

        public string[] CommentList()
        {
            return _securityCheck.CommentList();
        }

        /// <summary>
        /// Checks whether to allow the action or not for a control ID. If not allowed,
        /// displays a dialog and logs the disallowed attempt in the audit trail if available
        /// </summary>
        public bool IsAllowed(uint id, uint groupId, string eventType, string appComment, bool showDisallowDialog)
        {
            // The groupId argument is replaced with 0 here as well.
            return _securityCheck.IsAllowed(id, 0u, eventType, appComment, showDisallowDialog);
        }

        #endregion

        public string GetUserName()
        {
            // Static call, so this does not depend on the constructor having succeeded.
            return SecurityCheck.UserName();
        }


        public string GetUserFullName()
        {
            return SecurityCheck.FullName();
        }



        public bool IsPermissionIdExist(uint controlId)
        {
            // The null-conditional returns false when construction failed and the field is null.
            return _securityCheck?.IsPermissionIdExist(controlId, 0u) ?? false;
        }
    }
}
