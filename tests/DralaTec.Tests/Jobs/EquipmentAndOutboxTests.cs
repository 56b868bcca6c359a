using System;
using System.Text.Json.Nodes;
using DralaTec.Tests.Harness;
using Xunit;

namespace DralaTec.Tests.Jobs
{
    // J21 equipment, J22 outbox, B1 outbox upload, B4 session expiry.
    public class EquipmentAndOutboxTests
    {
        [Fact]
        public void EquipmentIsFoundByNameOrNumberAndOpensItsDetails()
        {
            using (var server = new WebApi(seed =>
            {
                // Numbers the equipment rows in seed order, so the third row gets $"EQ-{3:000}",
                // that is "EQ-003"; the searches below rely on AHU-01 and Pump-01 being the second
                // and third rows.
                int n = 0;
                foreach (var row in seed["MasterData"]["OMEquipment"].AsArray())
                    row["ObjectNumber"] = $"EQ-{++n:000}";
            }))
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                phone.SignIn("supervisor");
                phone.WaitFor("Work: All");
                phone.Tap("open the side menu");
                phone.Tap("Equipment");
                phone.TypeInto("search", 1, "");
                phone.WaitFor("Pump-01");
                // Searching by name must leave exactly one row.
                phone.TypeInto("search", 1, "AHU");
                phone.WaitFor("AHU-01 | EQ-002");
                Assert.Single(phone.Rows);
                // Searching by object number finds Pump-01 too, so the search covers numbers as
                // well as names.
                phone.TypeInto("search", 1, "EQ-003");
                phone.WaitFor("Pump-01");
                Assert.Single(phone.Rows);

                phone.Tap("Pump-01");
                phone.WaitFor("EquipmentDetailPage");
                // The detail page shows both the object number from the seed edit and the location
                // path.
                Assert.Contains("EQ-003", phone.Screen);
                Assert.Contains("Drala Facilities Estate > North Campus", phone.Screen);
                // The icon item leads back to the inbox, which still holds the EQ-003 search: one
                // row.
                phone.Tap("(icon f053)");
                phone.WaitFor("EquipmentInboxPage");
                Assert.Single(phone.Rows);
                phone.Tap("Pump-01");
                phone.WaitFor("EquipmentDetailPage");
                // The back key also returns to the inbox.
                phone.Back();
                phone.WaitFor("EquipmentInboxPage");
            }
        }

        // Queues a Save of the work with a new description in the app's outbox (SyncRecordManager.CreateSyncRecord).
        static void QueueSave(WebApi server, Device phone, string id, string number, string description)
        {
            // Starts from the work as the server has it now, so the queued Save differs only in
            // its description.
            var work = server.Get("supervisor", "api/Work/" + id).AsObject();
            work["WorkDescription"] = description;
            phone.Call("DralaTec.Common.SyncRecordManager", "CreateSyncRecord", (Guid?)Guid.Parse(id), number, "OMWork", "Save", "api/Work/Save", work.ToJsonString());
        }

        /// <summary>
        /// Goes to ServerUrl rather than the relay, so it still answers while the phone is Offline.
        /// </summary>
        static string DescriptionOnServer(WebApi server, string id) => (string)server.Get("supervisor", "api/Work/" + id)["WorkDescription"];

        [Fact]
        public void OutboxListsQueuedRecordsWithTheirStatusAndPullToRefreshUploadsThem()
        {
            const string id = "c0000000-0000-0000-0000-000000000003";
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                phone.SignIn("supervisor");
                phone.WaitFor("Work: All");
                phone.Tap("open the side menu");
                phone.Tap("Outbox");
                phone.WaitFor("No Records");

                // Kept unchanged to queue later as a stale Save that the server refuses.
                var before = server.Get("supervisor", "api/Work/" + id).AsObject();
                // Cutting the relay makes any upload fail, so the record stays Pending.
                server.Offline = true;
                QueueSave(server, phone, id, "WO-000003", "Isolator replaced, awaiting acceptance");
                phone.PullToRefresh();
                phone.WaitFor("WO-000003 | OMWork | Pending");

                server.Offline = false;
                // After reconnecting, this pull starts the upload.
                phone.PullToRefresh();
                phone.RunUntil(() => DescriptionOnServer(server, id) == "Isolator replaced, awaiting acceptance", "the record reaches the server");
                // The list is read before the upload ends (DoWork returns at once), so the user pulls again.
                phone.RunUntil(() => { phone.PullToRefresh(); return phone.Screen.Contains("WO-000003 | OMWork | Successful"); }, "a pull shows the record as Successful");

                // A record the server refuses (its work has changed since) holds back the records queued after it.
                phone.Call("DralaTec.Common.SyncRecordManager", "CreateSyncRecord", (Guid?)Guid.Parse(id), "WO-000003", "OMWork", "Save", "api/Work/Save", before.ToJsonString());
                // Queued behind the refused record, this Save must not reach the server.
                QueueSave(server, phone, "c0000000-0000-0000-0000-000000000002", "WO-000002", "AHU-01 fan belt replaced");
                phone.PullToRefresh();
                phone.Run(6);
                // Six seconds later WO-000002 still has its seeded description.
                Assert.Equal("AHU-01 tripping intermittently", DescriptionOnServer(server, "c0000000-0000-0000-0000-000000000002"));
            }
        }

        [Fact]
        public void ARecordQueuedOfflineIsPostedByTheSyncAlarmOnceOnlineAndMarkedSuccessful()
        {
            const string id = "c0000000-0000-0000-0000-000000000002";
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                phone.SignIn("supervisor");
                phone.WaitFor("Work: All");

                server.Offline = true;
                // Queued while Offline, so the alarm's attempts fail.
                QueueSave(server, phone, id, "WO-000002", "AHU-01 fan belt replaced");
                // The alarm (every 5 s) tries, but cannot reach the server.
                phone.Run(6);
                Assert.Equal("AHU-01 tripping intermittently", DescriptionOnServer(server, id));

                server.Offline = false;
                // A 20 s timeout leaves room for several alarm cycles after reconnecting.
                phone.RunUntil(() => DescriptionOnServer(server, id) == "AHU-01 fan belt replaced", "the sync alarm posts the record", 20);
                phone.Tap("open the side menu");
                phone.Tap("Outbox");
                // Pulls repeatedly because the list can be read before the record's status
                // changes.
                phone.RunUntil(() => { phone.PullToRefresh(); return phone.Screen.Contains("WO-000002 | OMWork | Successful"); }, "the outbox shows the record as Successful");
            }
        }

        [Fact]
        public void ASessionTheServerNoLongerKnowsShowsSessionExpiredAndTheLoginPage()
        {
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                phone.SignIn("supervisor");
                phone.WaitFor("WO-000017");
                // The new server process forgets every session while the app keeps its own, so the
                // next request is refused.
                server.Restart();
                phone.PullToRefresh();
                phone.WaitFor("Session Expired!");
                Assert.Contains("Please log in again.", phone.Screen);
                // Dismissing the dialog must land on the login page.
                phone.Answer("Ok");
                phone.WaitFor("== LoginPage ==");
            }
        }
    }
}
