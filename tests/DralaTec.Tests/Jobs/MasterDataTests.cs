using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using DralaTec.Tests.Harness;
using Xunit;

namespace DralaTec.Tests.Jobs
{
    // J3 master data; B3 error log (the failure the download catches reaches api/Exception).
    public class MasterDataTests
    {
        static JsonArray Rows(JsonObject seed, string className) => seed["MasterData"][className].AsArray();

        [Fact]
        public void TheFirstStartDownloadsEveryClassAndALaterOneUpdatesOnlyWhatChanged()
        {
            using (var server = new WebApi())
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                phone.SignIn("supervisor");
                phone.WaitFor("Work: All");
                var first = Stamps(phone.ReadDataFile("dbsync1.dat"));
                Assert.Equal(32, first.Length);
                phone.Stop();
                // As an app version without the codes class left it: no stamp for OMCode, which the next start must fetch.
                File.WriteAllText(Path.Combine(phone.Home, ".config", "dbsync1.dat"), string.Concat(first.Where(p => !p.StartsWith("OMCode;")).Select(p => p + ";")));

                // The server renames an equipment; the app's stored session is gone with the old server.
                var changed = DateTime.Now.ToString("s");
                server.Restart(seed =>
                {
                    var ahu = Rows(seed, "OMEquipment").First(r => (string)r["ObjectName"] == "AHU-01");
                    ahu["ObjectName"] = "AHU-01 (renewed)";
                    ahu["ModifiedDateTime"] = changed;
                });
                phone.Start(server.Url);
                phone.SignIn("supervisor");
                phone.WaitFor("Work: All");
                var later = Stamps(phone.ReadDataFile("dbsync1.dat"));
                var updated = later.Except(first).Select(p => p.Split(';')[0]).ToList();
                // The equipment, the codes that had no stamp, and the link classes without a key that the server never stamps.
                Assert.Equal(new[] { "OMFMSSettingZoneWBSItemGLSegmentValue", "OMCode", "OMContractTypeOfService", "OMEquipment", "OMPositionBusinessEntity",
                    "OMPositionCostCentre", "OMPositionLocation", "OMPositionEquipment", "OMPositionTypeOfService" }.OrderBy(n => n), updated.OrderBy(n => n));

                phone.Tap("open the side menu");
                phone.Tap("Equipment");
                phone.TypeInto("search", 1, "renewed");
                phone.WaitFor("AHU-01 (renewed)");
            }
        }

        // "Name;ticks" pairs in the order the app wrote them.
        static string[] Stamps(string file)
        {
            var parts = file.Trim().TrimEnd(';').Split(';');
            return Enumerable.Range(0, parts.Length / 2).Select(i => parts[2 * i] + ";" + parts[2 * i + 1]).ToArray();
        }

        [Fact]
        public void AFailureShowsRegisterOnlineFirstReturnsToLoginAndIsReportedToTheServer()
        {
            // Two codes with one key: the download cannot store them.
            using (var server = new WebApi(seed => Rows(seed, "OMCode").Add(Rows(seed, "OMCode")[0].DeepClone())))
            using (var phone = new Device())
            {
                phone.Start(server.Url);
                phone.SignIn("supervisor");
                phone.WaitFor("Please register online first and try again.");
                phone.Answer("OK");
                phone.WaitFor("== LoginPage ==");
                phone.RunUntil(() => server.Output.Contains("Table=OMCode"), "the error reaches api/Exception");
                Assert.Contains("UNIQUE constraint failed", server.Output);
            }
        }
    }
}
