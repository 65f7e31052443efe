/*
 * These tests drive SSAS.CreateASdb, SaveRolesAndUsers and RestoreRolesAndUsers against the
 * in-memory AMO server. Results are checked by connecting a fresh Server to the same name. Scripts
 * come from the shipped CPserver.zip or from ZipOf, which zips an edited copy of Script. The role
 * tests push state from client copies with Update, then save, redeploy and restore, in that order.
 */
using System;
using System.IO;
using System.Linq;
using Ionic.Zip;
using Microsoft.AnalysisServices;
using Xunit;

namespace CPsrvSetup.Tests
{
    // Each test uses its own server name: the AMO stand-in keeps a server's databases for the process.
    public class SsasTests
    {
        private static readonly string ShippedZip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts", "CPserver.zip");
        private const string RdbConStr = "Data Source=sql1;Integrated Security=SSPI";

        private static SSAS Connect(string server) => new SSAS("Data Source=" + server, RdbConStr, "RefDB");

        /// <summary>
        /// A new Server reads the stored databases, so the check sees what the server holds rather
        /// than the copies inside the SSAS object under test.
        /// </summary>
        private static Database[] Databases(string server)
        {
            var srv = new Server();
            srv.Connect("Data Source=" + server);
            return srv.Databases.ToArray();
        }

        private static string ZipOf(string xmla)
        {
            // Each call writes a new zip under a unique name in the temp folder, holding the XMLA
            // as its only entry, db.xmla.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".zip");
            using (var zip = new ZipFile())
            {
                zip.AddEntry("db.xmla", xmla);
                zip.Save(path);
            }
            return path;
        }

        /// <summary>
        /// Script is a minimal Create of one Database with a single data source. Tests edit it by
        /// string replacement to remove the connection string or to add a role.
        /// </summary>
        private const string Script = @"<Create xmlns=""http://schemas.microsoft.com/analysisservices/2003/engine""><ObjectDefinition>
<Database><ID>CP_ID</ID><Name>CP cube</Name><DataSources><DataSource><ConnectionString>x</ConnectionString></DataSource></DataSources></Database>
</ObjectDefinition></Create>";

        [Fact]
        public void CreateASdbGivesTheNewNameAsIdAndName()
        {
            var ssas = Connect("as-new-name");

            Assert.True(ssas.CreateASdb(ShippedZip, "Sales"));

            Database db = Assert.Single(Databases("as-new-name"));
            Assert.Equal("Sales", db.Name);
            Assert.Equal("Sales", db.ID);
        }

        [Fact]
        public void CreateASdbKeepsTheScriptsIdAndNameForCPserver()
        {
            var ssas = Connect("as-keep-name");

            // For the name CPserver, the script's own ID and Name stay. Any other name, such as
            // Sales in the test above, replaces both.
            Assert.True(ssas.CreateASdb(ZipOf(Script), "CPserver"));

            Database db = Assert.Single(Databases("as-keep-name"));
            Assert.Equal("CP cube", db.Name);
            Assert.Equal("CP_ID", db.ID);
        }

        [Fact]
        public void CreateASdbReplacesADatabaseOfTheSameNameInOtherCase()
        {
            Assert.True(Connect("as-replace").CreateASdb(ShippedZip, "Sales"));

            // The second deploy differs only in case. Exactly one database must remain, and it
            // must carry the new spelling as its name.
            Assert.True(Connect("as-replace").CreateASdb(ShippedZip, "SALES"));

            Assert.Equal("SALES", Assert.Single(Databases("as-replace")).Name);
        }

        [Fact]
        public void CreateASdbRefusesAScriptWithoutOneConnectionStringAndKeepsTheOldDatabase()
        {
            Assert.True(Connect("as-wrong-format").CreateASdb(ShippedZip, "Sales"));
            var ssas = Connect("as-wrong-format");

            // With the ConnectionString element removed, the deploy must fail, and the database
            // deployed first must survive with its ID.
            Assert.False(ssas.CreateASdb(ZipOf(Script.Replace("<ConnectionString>x</ConnectionString>", "")), "Sales"));

            Assert.Contains("AS database script has wrong format.", ssas.MessageList);
            Assert.Equal("Sales", Assert.Single(Databases("as-wrong-format")).ID);
        }

        [Fact]
        public void RolesMembersAndPermissionsSurviveARedeploy()
        {
            Assert.True(Connect("as-roles").CreateASdb(ShippedZip, "Sales"));
            Database old = Assert.Single(Databases("as-roles"));
            // Changes to this copy reach the stored database only through Update. The index
            // returned by Add is used to fetch the permission back for its own Update.
            Role role = old.Roles.Add("Readers", "Role 1");
            role.Members.Add(new RoleMember(@"DOM\ann"));
            role.Update();
            old.DatabasePermissions[old.DatabasePermissions.Add(new DatabasePermission { RoleID = "Role 1" })].Update();

            var ssas = Connect("as-roles");
            ssas.SaveRolesAndUsers("Sales");
            Assert.True(ssas.CreateASdb(ShippedZip, "Sales"));
            ssas.RestoreRolesAndUsers("Sales");

            Database db = Assert.Single(Databases("as-roles"));
            Role restored = Assert.Single(db.Roles);
            Assert.Equal(("Readers", "Role 1"), (restored.Name, restored.ID));
            Assert.Equal(@"DOM\ann", Assert.Single(restored.Members).Name);
            Assert.Equal("Role 1", Assert.Single(db.DatabasePermissions).RoleID);
        }

        [Fact]
        public void ARoleThatCannotBeRestoredIsReportedAndTheNextOnesAreRestored()
        {
            Assert.True(Connect("as-role-fails").CreateASdb(ShippedZip, "Sales"));
            Database old = Assert.Single(Databases("as-role-fails"));
            old.Roles.Add("Readers", "Role 1").Update();
            Role writers = old.Roles.Add("Writers", "Role 2");
            writers.Members.Add(new RoleMember(@"DOM\bob"));
            writers.Update();

            var ssas = Connect("as-role-fails");
            ssas.SaveRolesAndUsers("Sales");
            // This script already brings Role 1, the role whose restore is expected to fail, while
            // Role 2 is absent from it. Role 2 must still come back with its member.
            string withRole1 = Script.Replace("</DataSources>", "</DataSources><Roles><Role><ID>Role 1</ID><Name>Readers</Name></Role></Roles>");
            Assert.True(ssas.CreateASdb(ZipOf(withRole1), "Sales"));

            Assert.False(ssas.RestoreRolesAndUsers("Sales"));
            Assert.Contains(ssas.MessageList, m => m.StartsWith("Failed to restore role Readers"));
            Role restored = Databases("as-role-fails")[0].Roles.Single(r => r.ID == "Role 2");
            Assert.Equal(@"DOM\bob", Assert.Single(restored.Members).Name);
        }
    }
}
