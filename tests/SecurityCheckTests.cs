/*
 * Tests of the composed security check against a settings file. With authorization on, permissions
 * follow the id lines; a refused action is written to events.txt with its dataset, event and
 * comment, and an action needing a signature records the current user and the comment. Without
 * settings the provider reports auditing unavailable.
 */
using System;
using System.Linq;
using ThermoFisher.Xcalibur.Localization;
using Xunit;

namespace ThermoFisher.Xcalibur.Service.ImplAuditing.Tests
{
	public class SecurityCheckTests
	{
		[Fact]
		public void Permissions_FollowTheSettingsAndRefusalsAreAudited()
		{
			// Each line after the authorization switch pairs an id with a state, so ids 1 to 4 are
			// allowed, disabled, forbidden and signature.
			using var host = new AuditHost(securitySettings: "authorization on\n1 allowed\n2 disabled\n3 forbidden\n4 signature\n");
			var security = host.Security;

			Assert.Equal((true, false), (security.IsPermissionIdExist(1), security.IsPermissionIdExist(9)));
			Assert.Equal((true, false), (security.IsForbidden(3, 0), security.IsForbidden(1, 0)));
			Assert.Equal((true, false), (security.IsControlDisabled(2, 0), security.IsControlDisabled(1, 0)));

			security.SetAuditDataSetName("Study1", host.Manager.ApplicationAuditSessionObject);
			// Refusing the forbidden id 3 logs the attempt at once, without a commit, because the
			// audit session was set just before.
			Assert.False(security.IsAllowed(3, 0, "Delete method", "cleanup", false));
			var attempt = host.Records("events.txt").Single();
			Assert.Equal(new[] { "Study1", "Delete method", "cleanup" }, new[] { attempt[5], attempt[6], attempt[8] });

			Assert.True(security.IsAllowed(4, 0, "Approve results", "Approved", false));
			Assert.Equal(new[] { Environment.UserName }, security.LogOnNameSignatureList());
			Assert.Equal(new[] { "Approved" }, security.CommentList());
		}

		[Fact]
		public void WithoutSecuritySettings_SecurityIsNotAvailable()
		{
			using var host = new AuditHost();

			Assert.Equal(AppStrings.Title21CFRPart11Error, host.Security.ErrorMessage);
			Assert.False(host.Security.IsPermissionIdExist(1));
		}
	}
}
