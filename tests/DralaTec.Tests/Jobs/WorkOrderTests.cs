/*
 * Drives the work detail pages through their main flows against a seeded WebApi, then reads each
 * work back with server.Get to check the stored fields. Staff complete and rework, create, submit
 * for approval, accept, cancel and complete without rating. Other tests cover photos, the location
 * picker and the contractor's view. Shared helpers sign in and open a row, open a new work, pick a
 * value from a list field and open the location picker. Pick waits for the list page to close so
 * the next step starts from the detail page.
 */
using System;
using System.IO;
using System.Linq;
using DralaTec.Tests.Harness;
using SkiaSharp;
using Xunit;

namespace DralaTec.Tests.Jobs
{
    // J7 create a work, J8 work on a work (with J14 location, J15 equipment, J16 list pickers,
    // J17 checklist), J9 submit for approval, J13 photos, J19 contractor.
    public class WorkOrderTests
    {
        /// <summary>
        /// The tests that open WO-000001 and WO-000002 read the results back through these two
        /// resource paths.
        /// </summary>
        const string W1 = "api/Work/c0000000-0000-0000-0000-000000000001";
        const string W2 = "api/Work/c0000000-0000-0000-0000-000000000002";

        [Fact]
        public void StaffIsToldWhatIsMissingThenSavesCompletesAndReworksAWork()
        {
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                SignInAndOpen(phone, server, "supervisor", "WO-000002");
                Assert.Contains("Pending Execution", phone.Screen);
                // The first checks are on seeded fields that staff cannot edit at this stage,
                // which the screen marks as (disabled).
                Assert.Contains("Equipment | M&E Systems > AHU-01 (disabled)", phone.Screen);
                Assert.Contains("SPA | * | Tom Technician (disabled)", phone.Screen);
                Assert.Contains("\"AHU-01 tripping intermittently\" (disabled)", phone.Screen);

                // The third editor holds the cause-of-problem text, as the saved
                // CauseOfProblemText shows.
                phone.TypeInto("editor", 3, "Fan belt worn");
                // Back with an edit asks to discard it; No keeps the edit so it is saved later.
                phone.Back();
                phone.WaitFor("Unsaved changes will be discarded.");
                phone.Answer("No");
                // The first Clear empties a seeded timestamp, which then no longer shows on the
                // page.
                phone.TapNth("Clear", 1);
                Assert.DoesNotContain("31-May-2025 11:00:00", phone.Screen);
                // Completing with gaps lists every missing field in one alert, along with the
                // checklist rule.
                phone.TapNth("Complete", 1);
                phone.WaitFor("Acknowledgement is required");
                foreach (var field in new[] { "Equipment Down?", "Resolution Description", "Actual Type Of Work", "Actual Start", "Actual End" })
                    Assert.Contains(field + " is required", phone.Screen);
                Assert.Contains("Checklist must have at least one required answer.", phone.Screen);
                phone.Answer("OK");

                // Each Now fills one date field with the current time, and the ordinal chooses
                // which of the page's Now buttons is tapped.
                phone.TapNth("Now", 1);
                phone.TapNth("Now", 2);
                Pick(phone, "Actual Type Of Work", "Corrective Work (CW)");
                Pick(phone, "Actual Type Of Service", "Electrical");
                Pick(phone, "Cause Of Problem Code", "Tripped breaker");
                phone.TypeInto("editor", 4, "Belt replaced, breaker reset");
                phone.TapNth("Now", 3);
                phone.TapNth("Now", 4);
                // Complete (%) opens a list; searching it for "10" still leaves 21 rows, and
                // picking 100 is stored as PercentageComplete 100.
                phone.Tap("Complete (%)");
                phone.TypeInto("search", 1, "10");
                Assert.Equal(21, phone.Rows.Count);
                phone.Tap("100");
                // Answering Yes adds the down-time fields, which take the fifth and sixth Now
                // buttons; the server stores IsEquipmentDown as 1.
                Pick(phone, "Equipment Down?", "Yes");
                phone.WaitFor("Start Down Time");
                phone.TapNth("Now", 5);
                phone.TapNth("Now", 6);
                phone.Tap("Checklist");
                phone.WaitFor("0 out of 1 mandatory item(s) completed");
                // A typed remark does not count toward the mandatory item; only choosing a
                // response such as Good moves the count to 1 of 1.
                phone.TypeInto("editor", 1, "Filter dusty");
                Assert.Contains("0 out of 1 mandatory item(s) completed", phone.Screen);
                phone.Tap("Good");
                phone.WaitFor("1 out of 1 mandatory item(s) completed");
                // Save stores the fields but leaves the work at PendingExecution, as the read-back
                // asserts.
                phone.TapNth("Save", 1);
                phone.WaitFor("Your Work is submitted successfully.");
                phone.Answer("OK");
                phone.WaitFor("Work: All");

                var saved = server.Get("supervisor", W2);
                Assert.Equal("PendingExecution", (string)saved["CurrentActivityName"]);
                Assert.Equal("Fan belt worn", (string)saved["CauseOfProblemText"]);
                Assert.Equal("Belt replaced, breaker reset", (string)saved["ResolutionDescription"]);
                Assert.Equal(100, (int)saved["PercentageComplete"]);
                Assert.Equal(1, (int)saved["IsEquipmentDown"]);
                Assert.Equal("a3000000-0000-0000-0000-000000000001", (string)saved["TaskChecklistItems"][0]["SelectedResponseID"]);

                // Completing the saved work now passes every check and moves it to Pending
                // Acceptance, where Rework sends it back to PendingExecution.
                phone.Tap("WO-000002");
                phone.WaitFor("Belt replaced, breaker reset");
                phone.Tap("Checklist");
                phone.WaitFor("1 out of 1 mandatory item(s) completed");
                phone.TapNth("Complete", 1);
                phone.WaitFor("Your Work is submitted successfully.");
                phone.Answer("OK");
                phone.WaitFor("WO-000002 | Pending Acceptance");
                phone.Tap("WO-000002 | Pending Acceptance");
                phone.WaitFor("[button] Rework");
                phone.TapNth("Rework", 1);
                phone.WaitFor("Your Work is submitted successfully.");
                phone.Answer("OK");
                phone.WaitFor("Work: All");
                Assert.Equal("PendingExecution", (string)server.Get("supervisor", W2)["CurrentActivityName"]);
            }
        }

        [Fact]
        public void LocationPickerSuggestsTheLocationsNearTheDeviceOrSaysLocationIsOff()
        {
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                phone.SignIn("supervisor");
                OpenNewWork(phone);
                OpenLocationPicker(phone);
                // Without a device location the picker shows this notice inline; the next assert
                // checks that no alert opened.
                phone.WaitFor("Location is not enabled. Please enable location");
                Assert.DoesNotContain("-- alert", phone.Screen);

                phone.Stop();
                // The location is set between Stop and Start, and the next start picks it up.
                phone.Location = "37.4225,-122.085";
                phone.Start(server.Url);
                OpenNewWork(phone);
                OpenLocationPicker(phone);
                phone.WaitFor("Carpark 1");
                var texts = phone.Items.Select(i => i.Text).ToList();
                // The first entry after the Nearby Locations heading is Block B, which is picked
                // and shown as the full path.
                Assert.Equal("Block B", texts[texts.IndexOf("Nearby Locations") + 1]);
                phone.Tap("Block B");
                phone.WaitFor("Location | * | Drala Facilities Estate > North Campus > Block B");
            }
        }

        [Fact]
        public void StaffCreatesWorksWithLocationEquipmentCodesTechnicianContractAndChecklist()
        {
            // Carpark 1 stands outside North Campus, the contract's location.
            using (var server = new WebApi(seed =>
            {
                // Moving Carpark 1 changes ParentID, HierarchyPath and FullPath together, and the
                // field later shows this FullPath text.
                var carpark = seed["MasterData"]["OMLocation"].AsArray().First(l => (string)l["ObjectName"] == "Carpark 1");
                carpark["ParentID"] = "50000000-0000-0000-0000-000000000001";
                carpark["HierarchyPath"] = "/1/5/";
                carpark["FullPath"] = "Drala Facilities Estate > Carpark 1";
                // Pump-01 has no location.
                seed["MasterData"]["OMEquipment"].AsArray().First(e => (string)e["ObjectName"] == "Pump-01")["LocationID"] = null;
                // The checklist also asks, optionally, with checkboxes.
                var items = seed["MasterData"]["OMChecklistItem"].AsArray();
                // The clone of the first item gets a new ObjectID, step 3 and no mandatory flag,
                // so it is added as a second, optional item rather than a duplicate.
                var checkboxes = items[0].DeepClone();
                checkboxes["ObjectID"] = "a1000000-0000-0000-0000-000000000003";
                checkboxes["ChecklistType"] = 2;
                checkboxes["StepNumber"] = 3;
                checkboxes["IsMandatoryField"] = 0;
                items.Add(checkboxes);
            }))
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                phone.SignIn("supervisor");
                OpenNewWork(phone);
                // Submitting an empty new work reports all four required fields in one alert.
                phone.TapNth("Submit for Site Investigation", 1);
                phone.WaitFor("Location is required");
                foreach (var field in new[] { "Work Description", "Type Of Work", "Type Of Service" })
                    Assert.Contains(field + " is required", phone.Screen);
                phone.Answer("OK");
                phone.TypeInto("editor", 1, "Light fitting loose in lobby");
                Pick(phone, "Type Of Work", "Corrective Work (CW)");
                Pick(phone, "Type Of Service", "Electrical");
                OpenLocationPicker(phone);
                phone.TypeInto("search", 1, "Block B");
                phone.Tap("Block B");
                phone.WaitFor("Location | * | Drala Facilities Estate > North Campus > Block B");
                // The contract covers North Campus: moving the work to a car park outside it drops the contract.
                Pick(phone, "Contract |", "Acme Facilities Pte Ltd - Term Maintenance Contract");
                OpenLocationPicker(phone);
                phone.TypeInto("search", 1, "Carpark 1");
                phone.Tap("Carpark 1");
                phone.WaitFor("Location | * | Drala Facilities Estate > Carpark 1");
                // The Contract field stays on the page but is emptied.
                Assert.Contains("Contract |", phone.Screen);
                Assert.DoesNotContain("Term Maintenance Contract", phone.Screen);
                // Block B is picked again, so the stored LocationID is Block B's.
                OpenLocationPicker(phone);
                phone.TypeInto("search", 1, "Block B");
                phone.Tap("Block B");
                phone.WaitFor("Location | * | Drala Facilities Estate > North Campus > Block B");
                Pick(phone, "SPA |", "Tom Technician");
                phone.TapNth("Submit for Site Investigation", 1);
                // The new work gets the next number after the 17 seeded ones.
                phone.WaitFor("Reference Number: WO-000018");
                phone.Answer("OK");
                phone.WaitFor("WO-000018 | Pending Site Investigation");

                phone.Tap("+");
                phone.WaitFor("== WorkDetailPage ==");
                phone.TypeInto("editor", 1, "AHU-01 noisy");
                Pick(phone, "Type Of Work", "Corrective Work (CW)");
                Pick(phone, "Type Of Service", "Electrical");
                Pick(phone, "Type Of Problem", "No power");
                Pick(phone, "Priority", "High");
                phone.Tap("Tap to select an equipment");
                phone.WaitFor("== HierarchySelectorPage ==");
                // A search lists the equipment with no location too.
                phone.TypeInto("search", 1, "-01");
                phone.WaitFor("M&E Systems > Pump-01");
                // Picking the equipment fills the location from it, Block A, as the next assert
                // checks.
                phone.Tap("M&E Systems > AHU-01");
                phone.WaitFor("Equipment | M&E Systems > AHU-01");
                Assert.Contains("Location | * | Drala Facilities Estate > North Campus > Block A", phone.Screen);
                Pick(phone, "SPA |", "Tina Technician");
                Pick(phone, "Contract |", "Acme Facilities Pte Ltd - Term Maintenance Contract");
                phone.Tap("Checklist");
                Pick(phone, "Tap to select a checklist", "AHU Inspection");
                // Bad also counts as an answer to the mandatory item.
                phone.Tap("Bad");
                phone.WaitFor("1 out of 1 mandatory item(s) completed");
                phone.TapNth("Submit for Execution", 1);
                // Submitting for execution without costing asks for confirmation; Yes is stored as
                // CostRequiredIndicator 0.
                phone.WaitFor("Submit this work without cost?");
                phone.Answer("Yes");
                phone.WaitFor("Reference Number: WO-000019");
                phone.Answer("OK");
                phone.WaitFor("WO-000019 | Pending Execution");
                var first = server.Get("supervisor", "api/Work?keyword=WO-000018")[0];
                Assert.Equal("PendingSiteInvestigation", (string)first["CurrentActivityName"]);
                Assert.Equal("50000000-0000-0000-0000-000000000004", (string)first["LocationID"]);
                Assert.Equal("Sam Supervisor", (string)first["RequestorName"]);
                var second = server.Get("supervisor", "api/Work?keyword=WO-000019")[0];
                Assert.Equal("PendingExecution", (string)second["CurrentActivityName"]);
                // High, picked above, is stored as Priority 2.
                Assert.Equal(2, (int)second["Priority"]);
                Assert.Equal("80000000-0000-0000-0000-000000000002", (string)second["EquipmentID"]);
                Assert.Equal("Tina Technician", (string)second["Technician"]["ObjectName"]);
                Assert.Equal("91000000-0000-0000-0000-000000000001", (string)second["ContractID"]);
                Assert.Equal(0, (int)second["CostRequiredIndicator"]);
                Assert.Equal("a3000000-0000-0000-0000-000000000002", (string)second["TaskChecklistItems"][0]["SelectedResponseID"]);
            }
        }

        [Fact]
        public void StaffSubmitsAWorkForApprovalWithItsProcessAndApprover()
        {
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                SignInAndOpen(phone, server, "supervisor", "WO-000001");
                phone.TapNth("Now", 1);
                phone.TapNth("Now", 2);
                phone.TypeInto("editor", 2, "Cable fault in ceiling void");
                // Costing Yes adds the cost fields; the fifth entry is the cost estimate.
                Pick(phone, "Is Costing Required?", "Yes");
                Pick(phone, "Contract |", "Acme Facilities Pte Ltd - Term Maintenance Contract");
                Pick(phone, "WBS |", "WBS-FM-0001");
                // The cleared entry shows 0; 1234.567 is then rounded to two decimals, 1234.57,
                // which is also the value the server stores.
                phone.TypeInto("entry", 5, "");
                phone.WaitFor("Cost Estimate (S$) | * | 0");
                phone.TypeInto("entry", 5, "1234.567");
                phone.WaitFor("\"1234.57\"");
                phone.TapNth("Submit for Approval", 1);
                phone.WaitFor("== ApprovalProcessPage ==");
                // Choosing the process loads its levels; Confirm without an approver for Level 1
                // is refused.
                Pick(phone, "Approval Process", "Standard Works Approval");
                phone.WaitFor("Level 1");
                phone.Tap("Confirm");
                phone.WaitFor("Approval User(s) is required");
                phone.Answer("OK");
                phone.TapNth("Tap to select an approver", 1);
                phone.WaitFor("Select User");
                // The approver list offers exactly these two users, in this order.
                Assert.Equal(new[] { "Max Manager", "Sam Supervisor" }, phone.Rows);
                phone.Tap("Max Manager");
                phone.WaitFor("Level 1 | : | Max Manager");
                phone.Tap("Confirm");
                phone.WaitFor("Your Work is submitted successfully.");
                phone.Answer("OK");
                phone.WaitFor("WO-000001 | Pending Approval");
                var work = server.Get("supervisor", W1);
                Assert.Equal("f0000000-0000-0000-0000-000000000001", (string)work["ApprovalProcessID"]);
                Assert.Equal(1234.57m, (decimal)work["EstimatedWorkCost"]);
                Assert.Equal("10000000-0000-0000-0000-000000000005", (string)work["CustomApprovalHierarchyLevels"][0]["CustomApprovalHierarchyLevelUsers"][0]["AssignedUserID"]);
            }
        }

        [Fact]
        public void PhotosFromTheGalleryAndCameraAreResizedViewedSavedOrDeleted()
        {
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                // The seeded attachment's base64 bytes are decoded and placed in Pictures, where
                // Choose Image finds the file.
                var photo = Convert.FromBase64String(server.Get("supervisor", "api/Attachment/e0000000-0000-0000-0000-000000000001/FileBytes").GetValue<string>());
                File.WriteAllBytes(Path.Combine(phone.Pictures, "panel.jpg"), photo);
                SignInAndOpen(phone, server, "supervisor", "WO-000001");
                phone.Tap("Attachments");
                phone.Tap("(SvgCachedImage)");
                phone.Answer("Choose Image");
                phone.WaitFor("== AttachmentDetailPage ==");
                phone.TypeInto("entry", 1, "Ceiling void");
                phone.Tap("Save");
                phone.WaitFor("== WorkDetailPage ==");
                phone.Tap("(CircleImage)");
                phone.WaitFor("Ceiling void");
                phone.Back();
                // Take Photo opens a new attachment; Delete discards it, leaving only the gallery
                // photo's thumbnail.
                phone.Tap("(SvgCachedImage)");
                phone.Answer("Take Photo");
                phone.WaitFor("== AttachmentDetailPage ==");
                phone.Tap("Delete");
                phone.WaitFor("== WorkDetailPage ==");
                Assert.Single(phone.Items, i => i.Text == "(CircleImage)");
                phone.TapNth("Save", 1);
                phone.WaitFor("Your Work is submitted successfully.");
                phone.Answer("OK");
                phone.WaitFor("Work: All");

                // WO-000002's seeded attachment opens with Delete disabled.
                phone.Tap("WO-000002");
                phone.WaitFor("== WorkDetailPage ==");
                phone.Tap("Attachments");
                phone.Tap("(CircleImage)");
                phone.WaitFor("== AttachmentDetailPage ==");
                Assert.Contains("AHU-01 panel", phone.Screen);
                Assert.Contains("Delete (disabled)", phone.Screen);
                // Only the gallery photo was stored, with the description typed for it.
                var attachment = server.Get("supervisor", W1)["Attachments"].AsArray().Single();
                Assert.Equal("Ceiling void", (string)attachment["FileDescription"]);
                var bytes = Convert.FromBase64String(server.Get("supervisor", $"api/Attachment/{attachment["ObjectID"]}/FileBytes").GetValue<string>());
                // The stored bytes are decoded with SkiaSharp to check the uploaded image's size,
                // 1024 by 768.
                using (var image = SKBitmap.Decode(bytes))
                {
                    Assert.Equal(1024, image.Width);
                    Assert.Equal(768, image.Height);
                }
            }
        }

        [Fact]
        public void StaffAcceptsAndRatesCancelsCompletesWithoutRatingAndIsAskedToRefreshAStaleWork()
        {
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                SignInAndOpen(phone, server, "supervisor", "WO-000003");
                phone.Tap("Rating");
                // A rating of 4 is stored as ContractorQualityOfWork 4, and Accept closes the
                // work.
                phone.TapNth("(icon f005)", 4);
                phone.WaitFor("Good");
                phone.TapNth("Accept", 1);
                phone.WaitFor("Your Work is submitted successfully.");
                phone.Answer("OK");
                phone.WaitFor("WO-000003 | Close");

                phone.Tap("WO-000001");
                phone.WaitFor("== WorkDetailPage ==");
                // Someone else saves the work meanwhile: this copy is stale.
                server.Post("supervisor", "api/Work/Save", server.Get("supervisor", W1));
                phone.TypeInto("editor", 2, "Cable fault in ceiling void");
                phone.TapNth("Save", 1);
                phone.WaitFor("Object has been modified! Please refresh the page and try again.");
                phone.Answer("Refresh");
                phone.WaitFor("Unsaved changes will be discarded.");
                phone.Answer("Yes");
                // RunUntil keeps the test going until WO-000001 is the first row, which shows the
                // refresh listed the other user's save on top.
                phone.RunUntil(() => phone.Rows.FirstOrDefault()?.StartsWith("WO-000001") == true, "the inbox lists the work as saved by the other user on top");
                Assert.Single(phone.Rows, r => r.StartsWith("WO-000001"));

                phone.Tap("WO-000001");
                phone.WaitFor("== WorkDetailPage ==");
                // Cancel needs no remarks; the server stores them as an empty string.
                phone.TapNth("Cancel", 1);
                phone.WaitFor("Your Work is submitted successfully.");
                phone.Answer("OK");
                phone.WaitFor("WO-000001 | Cancelled");

                phone.Tap("WO-000005");
                phone.WaitFor("== WorkDetailPage ==");
                phone.TapNth("Now", 1);
                phone.TapNth("Now", 2);
                phone.TypeInto("editor", 2, "Socket burnt");
                Pick(phone, "Actual Type Of Work", "Corrective Work (CW)");
                Pick(phone, "Actual Type Of Service", "Electrical");
                phone.TypeInto("editor", 3, "Overload");
                phone.TypeInto("editor", 4, "Socket replaced");
                phone.TapNth("Now", 3);
                phone.TapNth("Now", 4);
                // Complete without rating moves the work straight to Close.
                phone.TapNth("Complete without rating", 1);
                phone.WaitFor("Your Work is submitted successfully.");
                phone.Answer("OK");
                phone.WaitFor("WO-000005 | Close");
                var accepted = server.Get("supervisor", "api/Work/c0000000-0000-0000-0000-000000000003");
                Assert.Equal("Close", (string)accepted["CurrentActivityName"]);
                Assert.Equal(4, (int)accepted["ContractorQualityOfWork"]);
                var cancelled = server.Get("supervisor", W1);
                Assert.Equal("Cancelled", (string)cancelled["CurrentActivityName"]);
                Assert.Equal("", (string)cancelled["Remarks"]);
            }
        }

        [Fact]
        public void ContractorReadsCompletesAndSavesTheWorksOnItsContract()
        {
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                SignInAndOpen(phone, server, "vendor1", "WO-000002");
                Assert.Contains("== VendorWorkDetailPage ==", phone.Screen);
                Assert.Contains("Contract | Acme Facilities Pte Ltd - Term Maintenance Contract (disabled)", phone.Screen);
                // Completing with gaps shows the contractor's required fields; only the
                // cause-of-problem message is checked.
                phone.TapNth("Complete", 1);
                phone.WaitFor("Cause Of Problem is required");
                phone.Answer("OK");
                Pick(phone, "Actual Type Of Work", "Corrective Work (CW)");
                Pick(phone, "Actual Type Of Service", "Electrical");
                phone.TypeInto("editor", 3, "Belt slipping");
                phone.TypeInto("editor", 4, "Belt tensioned");
                phone.TapNth("Now", 3);
                phone.TapNth("Now", 4);
                Pick(phone, "Equipment Down?", "No");
                phone.Tap("Checklist");
                phone.Tap("Good");
                phone.WaitFor("1 out of 1 mandatory item(s) completed");
                phone.TapNth("Complete", 1);
                phone.WaitFor("Your Work is submitted successfully.");
                phone.Answer("OK");
                phone.WaitFor("WO-000002 | Pending Acceptance");

                phone.Tap("WO-000003");
                phone.WaitFor("== VendorWorkDetailPage ==");
                // The fourth editor holds the resolution text, which Save stores for WO-000003.
                phone.TypeInto("editor", 4, "Isolator replaced and tested");
                phone.TapNth("Save", 1);
                phone.WaitFor("Your Work is submitted successfully.");
                phone.Answer("OK");
                phone.WaitFor("(VendorWorkInboxPage)");
                var completed = server.Get("supervisor", W2);
                Assert.Equal("PendingAcceptance", (string)completed["CurrentActivityName"]);
                Assert.Equal("Belt tensioned", (string)completed["ResolutionDescription"]);
                Assert.Equal("Isolator replaced and tested", (string)server.Get("supervisor", "api/Work/c0000000-0000-0000-0000-000000000003")["ResolutionDescription"]);
            }
        }

        /// <summary>
        /// Waits for the row's number so the inbox has loaded before the tap. The last wait matches
        /// both "== WorkDetailPage ==" and "== VendorWorkDetailPage ==".
        /// </summary>
        static void SignInAndOpen(Device phone, WebApi server, string login, string number)
        {
            phone.Start(server.Url);
            phone.SignIn(login);
            phone.WaitFor(number);
            phone.Tap(number);
            phone.WaitFor("DetailPage ==");
        }

        /// <summary>Waits for the work inbox's last row, then taps + for a new work.</summary>
        static void OpenNewWork(Device phone)
        {
            phone.WaitFor("WO-000017");
            phone.Tap("+");
            phone.WaitFor("== WorkDetailPage ==");
        }

        /// <summary>Taps the field, then the value in the list it opens.</summary>
        static void Pick(Device phone, string field, string value)
        {
            phone.Tap(field);
            phone.WaitFor("== ListSelectorPage ==");
            phone.Tap(value);
            // Waiting for the list page to close keeps the next tap from landing on the list
            // instead of the detail page.
            phone.RunUntil(() => !phone.Shows("== ListSelectorPage =="), "the list closes");
        }

        /// <summary>Opens the location picker.</summary>
        static void OpenLocationPicker(Device phone)
        {
            // The "Location | *" prefix matches the location field whether it shows the prompt or
            // a path.
            phone.Tap("Location | *");
            phone.WaitFor("== LocationSelectorPage ==");
        }
    }
}
