// Stand-in for DacFx (Microsoft.SqlServer.Dac), whose real assembly does not load under Mono.
// It holds only what CPsrvSetup calls. Schema compare and publish are not rebuilt: Deploy creates
// the database when it is missing and runs the package's procedure scripts, nothing more.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.SqlServer.Dac
{
    /// <summary>
    /// Load turns each SqlProcedure in a dacpac's model.xml into a CREATE OR ALTER script, and
    /// Deploy runs those scripts in package order. DacDeployOptions is accepted by Deploy but never
    /// read, unlike in DacFx, where the options govern the publish.
    /// </summary>
    public class DacDeployOptions
    {
        public bool BlockOnPossibleDataLoss { get; set; } = true;
    }

    public class DacMessage
    {
        internal DacMessage(string message) { Message = message; }

        public string Message { get; }
    }

    public class DacMessageEventArgs : EventArgs
    {
        internal DacMessageEventArgs(string message) { Message = new DacMessage(message); }

        public DacMessage Message { get; }
    }

    public sealed class DacPackage : IDisposable
    {
        private static readonly XNamespace Ns = "http://schemas.microsoft.com/sqlserver/dac/Serialization/2012/02";

        private DacPackage() { }

        /// <summary>Name and CREATE script of each procedure in the package.</summary>
        internal List<KeyValuePair<string, string>> Procedures { get; } = new List<KeyValuePair<string, string>>();

        public static DacPackage Load(string fileName)
        {
            var package = new DacPackage();
            XDocument model;
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(fileName))
                {
                    ZipArchiveEntry entry = zip.GetEntry("model.xml");
                    if (entry == null)
                        throw new InvalidDataException("model.xml is missing.");
                    using (Stream s = entry.Open())
                        model = XDocument.Load(s);
                }
            }
            catch (InvalidDataException ex)
            {
                throw new DacServicesException($"The file {fileName} is not a valid dacpac: {ex.Message}");
            }
            foreach (XElement e in model.Descendants(Ns + "Element").Where(e => (string)e.Attribute("Type") == "SqlProcedure"))
            {
                string body = e.Elements(Ns + "Property").First(p => (string)p.Attribute("Name") == "BodyScript").Value;
                XElement comments = e.Elements(Ns + "Annotation").First(a => (string)a.Attribute("Type") == "SysCommentsObjectAnnotation");
                string Prop(string name) => (string)comments.Elements(Ns + "Property").First(p => (string)p.Attribute("Name") == name).Attribute("Value");
                // CREATE becomes CREATE OR ALTER so that an existing database is upgraded.
                string header = Prop("HeaderContents").Insert(int.Parse(Prop("CreateOffset")) + "CREATE".Length, " OR ALTER");
                package.Procedures.Add(new KeyValuePair<string, string>((string)e.Attribute("Name"), header + body));
            }
            return package;
        }

        public void Dispose() { }
    }

    public class DacServicesException : Exception
    {
        public DacServicesException(string message) : base(message) { }
    }

    public class DacServices
    {
        private readonly string connectionString;

        public DacServices(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public event EventHandler<DacMessageEventArgs> Message;

        /// <summary>
        /// upgradeExisting is ignored by this stub, so an existing database is always reused. DacFx
        /// refuses to deploy over an existing database unless upgradeExisting is true.
        /// </summary>
        public void Deploy(DacPackage package, string targetDatabaseName, bool upgradeExisting = false, DacDeployOptions options = null)
        {
            Message?.Invoke(this, new DacMessageEventArgs($"Connecting to the server to deploy {targetDatabaseName}"));
            using (var conn = new SqlConnection(connectionString))
            {
                conn.Open();
                Message?.Invoke(this, new DacMessageEventArgs($"Creating database {targetDatabaseName} if it is missing"));
                var create = new SqlCommand("IF DB_ID(@name) IS NULL EXEC (N'CREATE DATABASE ' + QUOTENAME(@name))", conn);
                create.Parameters.Add("@name", SqlDbType.NVarChar, 128).Value = targetDatabaseName;
                create.ExecuteNonQuery();
                conn.ChangeDatabase(targetDatabaseName);
                foreach (KeyValuePair<string, string> procedure in package.Procedures)
                {
                    Message?.Invoke(this, new DacMessageEventArgs($"Creating {procedure.Key}"));
                    new SqlCommand(procedure.Value, conn).ExecuteNonQuery();
                }
            }
            Message?.Invoke(this, new DacMessageEventArgs($"Deployment of {targetDatabaseName} completed"));
        }
    }
}
