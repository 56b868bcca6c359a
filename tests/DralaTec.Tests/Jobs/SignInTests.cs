/*
 * Checks sign-in on the device against a WebApi: empty fields and a wrong password, a server
 * minimum version that blocks sign-in, and a stored session that resumes across app restarts until
 * the server restarts.
 */
using DralaTec.Tests.Harness;
using Xunit;

namespace DralaTec.Tests.Jobs
{
    // J1 sign in, J2 resume at start.
    public class SignInTests
    {
        [Fact]
        public void EmptyFieldsAndAWrongPasswordShowTheirMessagesAndAGoodOneReachesHome()
        {
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                // Both fields empty, and then only the username filled, give the same empty-field
                // alert.
                phone.Tap("Login");
                phone.WaitFor("Username or password are empty.");
                phone.Answer("OK");
                phone.TypeInto("entry", 1, "supervisor");
                phone.Tap("Login");
                phone.WaitFor("Username or password are empty.");
                phone.Answer("OK");

                // A wrong password leaves the login page in place after its alert.
                phone.SignIn("supervisor", "wrong");
                phone.WaitFor("Invalid username or password.");
                phone.Answer("OK");
                Assert.Contains("== LoginPage ==", phone.Screen);

                phone.SignIn("supervisor");
                phone.WaitFor("Work: All");
            }
        }

        [Fact]
        public void ARequiredUpdateShowsItsAlertAndStopsTheSignIn()
        {
            // Raising the first release's minimum version to 2 makes this app outdated, so sign-in
            // stops at the update alert, and Cancel stays on login.
            using (var server = new WebApi(seed => seed["Releases"][0]["MinimumVersionNumber"] = 2))
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                phone.SignIn("supervisor");
                phone.WaitFor("Your application version is outdated. Please update to the latest version.");
                phone.Answer("Cancel");
                Assert.Contains("== LoginPage ==", phone.Screen);
            }
        }

        [Fact]
        public void AStoredSessionTheServerExtendsSkipsLoginAndOneItRefusesShowsLogin()
        {
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                phone.SignIn("tech1");
                phone.WaitFor("Work: All");
                phone.Stop();

                // No SignIn call here: the stored session opens the inbox straight away, and the
                // side menu shows the technician's name.
                phone.Start(server.Url);
                phone.WaitFor("Work: All");
                phone.Tap("open the side menu");
                phone.WaitFor("Tom Technician");
                phone.Stop();

                // A restarted server refuses the stored session, so the next start shows login.
                server.Restart();
                phone.Start(server.Url);
                phone.WaitFor("== LoginPage ==");
            }
        }
    }
}
