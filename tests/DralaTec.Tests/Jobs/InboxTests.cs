/*
 * Checks the three inbox lists (staff works, service requests and contractor works) against the
 * seeded server data. The tests cover loading more rows, pull-to-refresh after changes made
 * straight through the API, keyword search including an empty result, and the + button that only
 * staff see. Each test ends by opening a row into its detail page. Every test owns its own WebApi
 * and Device.
 */
using System.Linq;
using System.Text.Json.Nodes;
using DralaTec.Tests.Harness;
using Xunit;

namespace DralaTec.Tests.Jobs
{
    // J6 work inbox, J10 service request inbox, J18 contractor work inbox.
    public class InboxTests
    {
        [Fact]
        public void WorkInboxPagesRefreshesSearchesAndOpensAWork()
        {
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                phone.SignIn("supervisor");
                phone.WaitFor("Work: All");
                // The first 10, then 10 more as the last row shows: all 17 works, newest first, once each.
                phone.WaitFor("WO-000017");
                // The first space-separated token of each row is its number, so only the numbers
                // are compared, in displayed order.
                var numbers = phone.Rows.Select(r => r.Split(' ')[0]).ToList();
                // Range(1, 17) with the six-digit format gives "WO-000001" to "WO-000017", for
                // example 17 becomes "WO-000017"; comparing whole sequences checks the order and
                // that no row repeats.
                Assert.Equal(Enumerable.Range(1, 17).Select(n => $"WO-{n:000000}"), numbers);
                Assert.Contains("[button] +", phone.Screen);

                // A work raised meanwhile comes on top with a pull to refresh.
                var work = server.Get("supervisor", "api/Work/c0000000-0000-0000-0000-000000000001").AsObject();
                // Without ObjectID the posted copy is a new work rather than an update of the one
                // it came from, so the server gives it the next number, WO-000018.
                work.Remove("ObjectID");
                work["WorkDescription"] = "Broken window, Block C";
                server.Post("supervisor", "api/Work/SubmitForSiteInvestigation", work);
                phone.PullToRefresh();
                phone.WaitFor("Broken window, Block C");
                Assert.StartsWith("WO-000018", phone.Rows[0]);
                // A listed work changed meanwhile comes on top in place of its old row.
                var changed = server.Get("supervisor", "api/Work/c0000000-0000-0000-0000-000000000001").AsObject();
                changed["WorkDescription"] = "No power, level 3 corridor";
                // This copy keeps its ObjectID, so it updates WO-000001 in place; the single-row
                // check and the count of 18 show the refresh replaced the old row instead of
                // adding one.
                server.Post("supervisor", "api/Work/Save", changed);
                phone.PullToRefresh();
                phone.WaitFor("No power, level 3 corridor");
                Assert.Single(phone.Rows, r => r.StartsWith("WO-000001 "));
                Assert.Equal(18, phone.Rows.Count);

                // "Carpark" matches two works; WO-000016 is waited for so the filtered list has
                // loaded before counting.
                phone.TypeInto("search", 1, "Carpark");
                phone.WaitFor("WO-000016");
                Assert.Equal(2, phone.Rows.Count);
                // Clearing the search brings back all 18 rows, including the work raised above.
                phone.ClearSearch();
                phone.WaitFor("WO-000017");
                Assert.Equal(18, phone.Rows.Count);
                // A keyword that matches nothing shows the empty-list message with no rows.
                phone.TypeInto("search", 1, "no such work");
                phone.WaitFor("No Work Assigned");
                Assert.Empty(phone.Rows);
                phone.ClearSearch();

                phone.Tap("WO-000002");
                phone.WaitFor("== WorkDetailPage ==");
                Assert.Contains("AHU-01 tripping intermittently", phone.Screen);
            }
        }

        [Fact]
        public void WorkInboxOfATechnicianListsHisWorksWithoutAdd()
        {
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                phone.SignIn("tech1");
                phone.WaitFor("Work: All");
                phone.WaitFor("WO-000002");
                // A technician's list holds only works naming him, and he gets no + button to
                // raise one.
                Assert.All(phone.Rows, row => Assert.Contains("Tom Technician", row));
                Assert.DoesNotContain("[button] +", phone.Screen);
            }
        }

        [Fact]
        public void ServiceRequestInboxSearchesAndOpensARequest()
        {
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                phone.SignIn("supervisor");
                phone.WaitFor("Work: All");
                phone.Tap("open the side menu");
                phone.WaitFor("Pending Helpdesk | 2");
                // The second "All" entry in the menu opens the service request list, as the wait
                // that follows confirms.
                phone.TapNth("All", 2);
                phone.WaitFor("Service Request: All");
                phone.WaitFor("SR-000005");
                // Six seeded requests; SR-000005 is waited for so the list has finished loading
                // before counting.
                Assert.Equal(6, phone.Rows.Count);
                Assert.Contains("[button] +", phone.Screen);

                // The lower-case keyword still finds "Carpark lights flickering", so the search
                // ignores case.
                phone.TypeInto("search", 1, "carpark");
                phone.WaitFor("Carpark lights flickering");
                Assert.Single(phone.Rows);
                phone.TypeInto("search", 1, "no such request");
                phone.WaitFor("No Service Requests Assigned");
                phone.ClearSearch();
                phone.WaitFor("SR-000005");

                phone.Tap("SR-000003");
                phone.WaitFor("CaseDetailPage");
                Assert.Contains("Aircon too cold in meeting room 2", phone.Screen);
            }
        }

        [Fact]
        public void ContractorInboxListsTheContractorsWorksSearchesAndOpensOne()
        {
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                phone.SignIn("vendor1");
                phone.WaitFor("WO-000006");
                // The contractor's inbox lists only these three works in ascending number order
                // and has no add button.
                Assert.Equal(new[] { "WO-000002", "WO-000003", "WO-000006" }, phone.Rows.Select(r => r.Split(' ')[0]));
                Assert.DoesNotContain("[button] +", phone.Screen);

                phone.TypeInto("search", 1, "isolator");
                phone.WaitFor("Replace faulty isolator");
                Assert.Single(phone.Rows);
                phone.TypeInto("search", 1, "no such work");
                phone.WaitFor("No Work Assigned");
                phone.ClearSearch();
                phone.WaitFor("WO-000006");

                phone.Tap("WO-000003");
                // A contractor's row opens the vendor detail page, not the staff one.
                phone.WaitFor("VendorWorkDetailPage");
                Assert.Contains("Replace faulty isolator", phone.Screen);
            }
        }
    }
}
