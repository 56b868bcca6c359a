/*
 * Drives a Device against a fresh WebApi through the staff and contractor home menus. Each test
 * signs in, opens the side menu, checks the per-state counts, taps a state to open its filtered
 * inbox, and logs out through the confirmation dialog. The using blocks dispose server and device
 * together at the end.
 */
using DralaTec.Tests.Harness;
using Xunit;

namespace DralaTec.Tests.Jobs
{
    // J4 staff home, J5 contractor home: counts per state, a state opens its inbox, log out.
    public class HomeTests
    {
        [Fact]
        public void StaffHomeCountsEachStateOpensItsInboxAndLogsOut()
        {
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                phone.SignIn("supervisor");
                phone.WaitFor("Work: All");
                phone.Tap("open the side menu");
                // Waiting on one count before reading Screen for the others means the menu counts
                // have loaded before they are asserted.
                phone.WaitFor("Pending Helpdesk | 2");
                Assert.Contains("Pending Execution | 11", phone.Screen);
                Assert.Contains("Pending Site Investigation | 1", phone.Screen);

                phone.Tap("Pending Execution");
                phone.WaitFor("Work: Pending Execution");
                // The row count must equal the menu's badge, 11, and every row must carry that
                // state, so the inbox is filtered by state.
                Assert.Equal(11, phone.Rows.Count);
                Assert.All(phone.Rows, row => Assert.Contains("Pending Execution", row));

                phone.Tap("open the side menu");
                phone.Tap("Pending Helpdesk");
                phone.WaitFor("Service Request: Pending Helpdesk");
                Assert.Equal(2, phone.Rows.Count);

                phone.Tap("open the side menu");
                phone.Tap("Log out");
                phone.WaitFor("Do you want to log out?");
                phone.Answer("Yes");
                phone.WaitFor("== LoginPage ==");
            }
        }

        [Fact]
        public void ContractorHomeCountsEachStateOpensItsInboxAndLogsOut()
        {
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                phone.SignIn("vendor1");
                phone.WaitFor("(VendorWorkInboxPage)");
                phone.Tap("open the side menu");
                phone.WaitFor("Vera Vendor");
                phone.WaitFor("Pending Acceptance | 1");
                Assert.Contains("Pending Execution | 1", phone.Screen);

                phone.Tap("Pending Acceptance");
                phone.WaitFor("Work: Pending Acceptance");
                // Assert.Single fails unless exactly one row is listed, matching the badge of 1,
                // and returns that row for the number check.
                Assert.Contains("WO-000003", Assert.Single(phone.Rows));

                phone.Tap("open the side menu");
                phone.Tap("Log out");
                phone.Answer("Yes");
                phone.WaitFor("== LoginPage ==");

                // Restarting after logging out must land on the login page, so logging out left no
                // session to resume.
                phone.Stop();
                phone.Start(server.Url);
                phone.WaitFor("== LoginPage ==");
            }
        }
    }
}
