/*
 * Exercises service requests end to end from the device, then reads each result back through the
 * server API. A requestor and then a staff user step through the four-step wizard (photo,
 * location, description, submit), including an offline submit that is retried. A requestor edits a
 * request, meets a save conflict, and rates another request. Staff submit a draft to helpdesk,
 * raise its priority, change its location and close it. OpenLocationPicker is shared by the flows
 * that open the location field.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using DralaTec.Tests.Harness;
using Xunit;

namespace DralaTec.Tests.Jobs
{
    // J11 raise a service request with the step wizard (with J13 a photo from the gallery, J14 the
    // location picker), J12 view and update a service request.
    public class ServiceRequestTests
    {
        [Fact]
        public void RequestorAndStaffRaiseARequestStepByStep()
        {
            // Both devices sit inside the server's using block, so the request raised by the first
            // device is still there for the API checks and for the second device.
            using (var server = new WebApi())
            {
                using (var phone = new Device())
                {
                    // The API returns a seeded attachment's bytes as a base64 string; they are
                    // decoded and written into the device's Pictures folder for Choose Image to
                    // find.
                    var photo = server.Get("requestor", "api/Attachment/e0000000-0000-0000-0000-000000000002/FileBytes").GetValue<string>();
                    File.WriteAllBytes(Path.Combine(phone.Pictures, "leak.jpg"), Convert.FromBase64String(photo));
                    phone.Start(server.Url);
                    phone.SignIn("requestor");
                    // The requestor's case inbox opens the wizard by itself.
                    phone.WaitFor("Step: 1 of 4");
                    // This icon offers the image sources; Choose Image takes the file written
                    // above, which then shows as a thumbnail.
                    phone.Tap("(icon f030)");
                    phone.Answer("Choose Image");
                    phone.WaitFor("(CircleImage)");
                    phone.Tap("(CircleImage)");
                    phone.WaitFor("== AttachmentDetailPage ==");
                    // This description is what the server later stores as the attachment's
                    // FileDescription.
                    phone.TypeInto("entry", 1, "Lock photo");
                    phone.Tap("Save");
                    phone.Tap("Next");

                    phone.WaitFor("Step: 2 of 4");
                    // Next without a location is refused with a required-field alert, which must
                    // be dismissed before the picker can be opened.
                    phone.Tap("Next");
                    phone.WaitFor("Location is required");
                    phone.Answer("OK");
                    OpenLocationPicker(phone, "Tap to select a location");
                    // The search narrows the picker's tree, and the field then shows the full path
                    // of the chosen location.
                    phone.TypeInto("search", 1, "Block B");
                    phone.Tap("Block B");
                    phone.WaitFor("North Campus > Block B");
                    phone.Tap("Next");

                    phone.WaitFor("Step: 3 of 4");
                    phone.Tap("Next");
                    phone.WaitFor("Problem Description is required");
                    phone.Answer("OK");
                    phone.TypeInto("editor", 1, "Door lock jammed");
                    phone.Tap("Next");

                    phone.WaitFor("Step: 4 of 4");
                    Assert.Contains("(1)", phone.Screen);
                    // With the server out of reach the submit fails and can be tried again.
                    server.Offline = true;
                    phone.Tap("Submit to Helpdesk");
                    phone.WaitFor("Unknown error.");
                    phone.Answer("OK");
                    // After the server is back, the same tap submits the request; the failed
                    // attempt took no number, so it gets SR-000007, after the six seeded requests.
                    server.Offline = false;
                    phone.Tap("Submit to Helpdesk");
                    phone.WaitFor("Your Service Request is submitted successfully.\n   Reference Number: SR-000007");
                    phone.Answer("OK");
                    phone.WaitFor("Service Request: All");
                    phone.WaitFor("SR-000007 | Pending Helpdesk");
                    // Rows[0] is the new request, so the inbox lists it on top.
                    Assert.Contains("Door lock jammed", phone.Rows[0]);
                }

                // The keyword search returns an array whose first element is the new request; its
                // requestor name comes from the signed-in user, since none was typed.
                var raised = server.Get("supervisor", "api/Case?keyword=SR-000007")[0];
                Assert.Equal("Rita Requestor", (string)raised["RequestorName"]);
                Assert.Equal("Lock photo", (string)raised["Attachments"][0]["FileDescription"]);

                using (var desk = new Device())
                {
                    desk.Start(server.Url);
                    desk.SignIn("supervisor");
                    desk.WaitFor("Work: All");
                    desk.Tap("open the side menu");
                    // Three are pending now: the two seeded ones plus SR-000007 from the first
                    // device.
                    desk.WaitFor("Pending Helpdesk | 3");
                    desk.TapNth("All", 2);
                    desk.WaitFor("SR-000007");
                    // Staff open the wizard with +, whereas the requestor's inbox opens it by
                    // itself; this flow skips the photo step.
                    desk.Tap("+");
                    desk.WaitFor("Step: 1 of 4");
                    desk.Tap("Next");
                    OpenLocationPicker(desk, "Tap to select a location");
                    // With no search, the picker is walked down the tree by tapping the parent,
                    // then its child.
                    desk.Tap("North Campus");
                    desk.Tap("Carpark 1");
                    desk.WaitFor("North Campus > Carpark 1");
                    desk.Tap("Next");
                    desk.TypeInto("editor", 1, "Barrier arm stuck open");
                    desk.Tap("Next");
                    desk.Tap("Submit to Helpdesk");
                    desk.WaitFor("Reference Number: SR-000008");
                    desk.Answer("OK");
                    desk.WaitFor("SR-000008 | Pending Helpdesk");
                    Assert.Contains("Barrier arm stuck open", desk.Rows[0]);
                }
                // A request raised by staff carries the staff user's name as its requestor.
                Assert.Equal("Sam Supervisor", (string)server.Get("supervisor", "api/Case?keyword=SR-000008")[0]["RequestorName"]);
            }
        }

        [Fact]
        public void RequestorSavesARequestAndRatesAnother()
        {
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                phone.SignIn("requestor");
                phone.WaitFor("Step: 1 of 4");
                // Back leaves the wizard that opened by itself and shows the request list.
                phone.Back();
                phone.WaitFor("SR-000005");

                phone.Tap("SR-000001");
                phone.WaitFor("== CaseDetailPage ==");
                // A requestor's detail page has no Priority field.
                Assert.DoesNotContain("Priority", phone.Screen);
                phone.TypeInto("editor", 1, "Water dripping near lift lobby");
                // Clearing the field that holds the requestor's name makes Save fail with a
                // required-field alert.
                phone.Type("Rita Requestor", "");
                phone.Tap("Save");
                phone.WaitFor("Requestor Name is required");
                phone.Answer("OK");
                phone.TypeInto("entry", 1, "Rita R.");
                phone.Tap("Tap to select an equipment");
                phone.Tap("M&E Systems");
                phone.Tap("AHU-01");
                phone.WaitFor("M&E Systems > AHU-01");

                // Someone else saves the request meanwhile: this copy is stale.
                var stored = server.Get("supervisor", "api/Case/d0000000-0000-0000-0000-000000000001");
                // Posting the record unchanged is enough to make the device's copy stale, so the
                // Save that follows is refused.
                server.Post("supervisor", "api/Case/Save", stored);
                phone.Tap("Save");
                phone.WaitFor("Object has been modified");
                // Refresh asks for confirmation because it discards the edits; Yes returns to the
                // list.
                phone.Answer("Refresh");
                phone.WaitFor("Unsaved changes will be discarded.");
                phone.Answer("Yes");
                phone.WaitFor("Service Request: All");

                phone.Tap("SR-000001");
                phone.WaitFor("== CaseDetailPage ==");
                // The conflict discarded the earlier edit, so it is typed again on the freshly
                // loaded copy.
                phone.TypeInto("editor", 1, "Water dripping near lift lobby");
                // Back with an unsaved edit asks to discard it; No keeps the page and the edit for
                // the Save that follows.
                phone.Back();
                phone.WaitFor("Unsaved changes will be discarded.");
                phone.Answer("No");
                phone.Tap("Save");
                phone.WaitFor("Your Service Request is submitted successfully.");
                phone.Answer("OK");
                phone.WaitFor("Water dripping near lift lobby");
                Assert.Equal("Water dripping near lift lobby", (string)server.Get("supervisor", "api/Case/d0000000-0000-0000-0000-000000000001")["ProblemDescription"]);

                phone.Tap("SR-000003");
                phone.WaitFor("== CaseDetailPage ==");
                phone.Tap("Rating");
                // Tapping the fourth icon sets the rating to 4; the page shows it as Good and the
                // server stores Rating 4.
                phone.TapNth("(icon f005)", 4);
                phone.WaitFor("Good");
                // 256 characters is one over the 255-character limit on remarks, so submitting is
                // refused.
                phone.TypeInto("editor", 1, new string('x', 256));
                phone.Tap("Submit Rating");
                phone.WaitFor("Remarks should not exceed 255 characters.");
                phone.Answer("OK");
                phone.TypeInto("editor", 1, "Comfortable now");
                phone.Tap("Submit Rating");
                phone.WaitFor("Your Service Request is submitted successfully.");
                phone.Answer("OK");
                // Submitting the rating moves the request to Close.
                phone.WaitFor("SR-000003 | Close");
                var rated = server.Get("supervisor", "api/Case/d0000000-0000-0000-0000-000000000003");
                Assert.Equal(4, (int)rated["Rating"]);
                Assert.Equal("Comfortable now", (string)rated["RatingRemarks"]);
            }
        }

        [Fact]
        public void StaffSubmitsARequestToHelpdeskSetsItsPriorityAndClosesIt()
        {
            // Putting the case at index 5 back at the Start activity leaves one request pending at
            // helpdesk, and SR-000006 opens unsubmitted, with Submit to Helpdesk and no Save.
            using (var server = new WebApi(seed => seed["Cases"][5]["CurrentActivityName"] = "Start"))
            using (var desk = new Device())
            {
                desk.Start(server.Url);
                desk.SignIn("supervisor");
                desk.WaitFor("Work: All");
                desk.Tap("open the side menu");
                desk.WaitFor("Pending Helpdesk | 1");
                desk.TapNth("All", 2);
                desk.WaitFor("SR-000006");

                desk.Tap("SR-000006");
                desk.WaitFor("== CaseDetailPage ==");
                Assert.DoesNotContain("[button] Save", desk.Screen);
                // The description is emptied to show that Submit to Helpdesk still checks it.
                desk.TypeInto("editor", 1, "");
                desk.Tap("Submit to Helpdesk");
                desk.WaitFor("Problem Description is required");
                desk.Answer("OK");
                desk.TypeInto("editor", 1, "Carpark lights flickering, level 2");
                desk.Tap("Submit to Helpdesk");
                desk.WaitFor("Your Service Request is submitted successfully.");
                desk.Answer("OK");
                desk.WaitFor("SR-000006 | Pending Helpdesk");

                desk.Tap("SR-000006");
                // Once submitted, the request shows a required Priority, seeded as High.
                desk.WaitFor("Priority | * | High");
                desk.Tap("Priority");
                // Critical is stored as Priority 3, as the read-back asserts.
                desk.Tap("Critical");
                desk.WaitFor("Priority | * | Critical");
                // Once a location is set, the field shows its path, so the picker is opened by
                // tapping that text; Reset clears the selection so the tree can be walked from
                // North Campus again.
                OpenLocationPicker(desk, "North Campus > Block A");
                desk.Tap("Reset");
                desk.Tap("North Campus");
                desk.Tap("Block B");
                desk.WaitFor("North Campus > Block B");
                // Close saves the new priority and location and closes the request in one step;
                // the read-back checks the priority and the activity.
                desk.Tap("Close");
                desk.WaitFor("Your Service Request is submitted successfully.");
                desk.Answer("OK");
                desk.WaitFor("SR-000006 | Close");
                var closed = server.Get("supervisor", "api/Case/d0000000-0000-0000-0000-000000000006");
                Assert.Equal(3, (int)closed["Priority"]);
                Assert.Equal("Close", (string)closed["CurrentActivityName"]);
            }
        }

        /// <summary>Taps the location field and waits for the picker.</summary>
        static void OpenLocationPicker(Device phone, string field)
        {
            // The field argument is the location field's visible text: the prompt while it is
            // empty, or the current path once it is set.
            phone.Tap(field);
            phone.WaitFor("== LocationSelectorPage ==");
        }
    }
}
