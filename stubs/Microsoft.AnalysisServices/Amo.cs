// Stand-in for AMO (Microsoft.AnalysisServices) and its Analysis Services server, neither of which
// can be had here. It holds only what CPsrvSetup calls and keeps each server's databases in this
// process: every Server connected to the same Data Source sees the same databases.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.AnalysisServices
{
    /// <summary>
    /// Every Server connected to one Data Source shares that source's list of databases. Refresh
    /// fills each Server's Databases with copies of that list. Edits to a Database, Role or
    /// permission reach the list only through Role.Update, DatabasePermission.Update, Drop or
    /// Execute. Another Server sees those edits only after it refreshes or reconnects.
    /// </summary>
    public class Server
    {
        private static readonly Dictionary<string, List<Database>> Hosts = new Dictionary<string, List<Database>>(StringComparer.OrdinalIgnoreCase);

        internal List<Database> Stored { get; private set; }

        public bool Connected => Stored != null;

        public DatabaseCollection Databases { get; } = new DatabaseCollection();

        public void Connect(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            if (!builder.TryGetValue("Data Source", out object source) || string.IsNullOrEmpty((string)source))
                throw new ConnectionException("The connection string names no Data Source.");
            // In this stub any non-empty Data Source connects, and a name seen for the first time
            // becomes an empty server. Real AMO throws ConnectionException when no server answers,
            // so here an unreachable server name can never fail.
            lock (Hosts)
            {
                if (!Hosts.TryGetValue((string)source, out List<Database> stored))
                    Hosts.Add((string)source, stored = new List<Database>());
                Stored = stored;
            }
            Refresh(true);
        }

        /// <summary>Reads the server's databases again.</summary>
        public void Refresh(bool full)
        {
            // The full argument is ignored in this stub: every call replaces the whole list with
            // fresh copies of all stored databases.
            Databases.Items.Clear();
            Databases.Items.AddRange(Stored.Select(d => d.Copy(this)));
        }

        /// <summary>Applies an XMLA Create of a Database.</summary>
        public XmlaResultCollection Execute(string command)
        {
            var results = new XmlaResultCollection();
            XNamespace ns = "http://schemas.microsoft.com/analysisservices/2003/engine";
            XElement db = null;
            try
            {
                // This stub understands only an XMLA Create whose ObjectDefinition holds a
                // Database, and it keeps only the ID, Name, role members and permission role IDs,
                // dropping data sources and everything else. Real AMO sends any command to the
                // server, which stores the whole definition.
                XElement create = XElement.Parse(command);
                if (create.Name == ns + "Create")
                    db = create.Element(ns + "ObjectDefinition")?.Element(ns + "Database");
            }
            catch (System.Xml.XmlException ex)
            {
                results.Error(ex.Message);
                return results;
            }
            if (db == null)
            {
                results.Error("The command is not a Create of a Database.");
                return results;
            }
            var database = new Database { ID = (string)db.Element(ns + "ID"), Name = (string)db.Element(ns + "Name") };
            foreach (XElement r in db.Elements(ns + "Roles").Elements(ns + "Role"))
            {
                var role = new Role { ID = (string)r.Element(ns + "ID"), Name = (string)r.Element(ns + "Name") };
                role.Members.Items.AddRange(r.Elements(ns + "Members").Elements(ns + "Member").Select(m => new RoleMember((string)m.Element(ns + "Name"))));
                database.Roles.Items.Add(role);
            }
            foreach (XElement p in db.Elements(ns + "DatabasePermissions").Elements(ns + "DatabasePermission"))
                database.DatabasePermissions.Items.Add(new DatabasePermission { RoleID = (string)p.Element(ns + "RoleID") });
            if (Stored.Any(d => string.Equals(d.ID, database.ID, StringComparison.OrdinalIgnoreCase)))
                results.Error($"A database with the ID '{database.ID}' already exists.");
            else
                Stored.Add(database);
            return results;
        }
    }

    public class DatabaseCollection : IEnumerable<Database>
    {
        internal List<Database> Items { get; } = new List<Database>();

        public IEnumerator<Database> GetEnumerator() => Items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Database
    {
        internal Server Parent { get; private set; }

        public string ID { get; set; }

        public string Name { get; set; }

        public RoleCollection Roles { get; }

        public DatabasePermissionCollection DatabasePermissions { get; }

        internal Database()
        {
            Roles = new RoleCollection(this);
            DatabasePermissions = new DatabasePermissionCollection(this);
        }

        /// <summary>The database as the server holds it.</summary>
        internal Database Stored => Parent.Stored.First(d => d.ID == ID);

        /// <summary>A copy of this stored database, as a Server connected to it reads it.</summary>
        internal Database Copy(Server parent)
        {
            var copy = new Database { ID = ID, Name = Name, Parent = parent };
            foreach (Role r in Roles)
                copy.Roles.Items.Add(r.Copy(copy));
            foreach (DatabasePermission p in DatabasePermissions)
                copy.DatabasePermissions.Items.Add(p.Copy(copy));
            return copy;
        }

        public void Drop()
        {
            Parent.Stored.Remove(Stored);
            Parent.Databases.Items.Remove(this);
        }
    }

    public class RoleCollection : IEnumerable<Role>
    {
        private readonly Database parent;

        internal RoleCollection(Database parent) { this.parent = parent; }

        internal List<Role> Items { get; } = new List<Role>();

        public Role Add(string name, string id)
        {
            if (Items.Any(r => r.ID == id))
                throw new ArgumentException($"A role with the ID '{id}' already exists.");
            var role = new Role { Name = name, ID = id, Parent = parent };
            Items.Add(role);
            return role;
        }

        public IEnumerator<Role> GetEnumerator() => Items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Role
    {
        internal Database Parent { get; set; }

        public string ID { get; set; }

        public string Name { get; set; }

        public RoleMemberCollection Members { get; } = new RoleMemberCollection();

        internal Role Copy(Database parent)
        {
            var copy = new Role { ID = ID, Name = Name, Parent = parent };
            copy.Members.Items.AddRange(Members);
            return copy;
        }

        /// <summary>Sends the role and its members to the server.</summary>
        public void Update()
        {
            Database stored = Parent.Stored;
            stored.Roles.Items.RemoveAll(r => r.ID == ID);
            stored.Roles.Items.Add(Copy(stored));
        }
    }

    public class RoleMemberCollection : IEnumerable<RoleMember>
    {
        internal List<RoleMember> Items { get; } = new List<RoleMember>();

        public int Add(RoleMember item)
        {
            Items.Add(item);
            return Items.Count - 1;
        }

        public IEnumerator<RoleMember> GetEnumerator() => Items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RoleMember
    {
        public RoleMember(string name) { Name = name; }

        public string Name { get; }
    }

    public class DatabasePermissionCollection : IEnumerable<DatabasePermission>
    {
        private readonly Database parent;

        internal DatabasePermissionCollection(Database parent) { this.parent = parent; }

        internal List<DatabasePermission> Items { get; } = new List<DatabasePermission>();

        public DatabasePermission this[int index] => Items[index];

        public int Add(DatabasePermission item)
        {
            item.Parent = parent;
            Items.Add(item);
            return Items.Count - 1;
        }

        public DatabasePermission GetByRole(string roleId)
        {
            return Items.FirstOrDefault(p => p.RoleID == roleId) ?? throw new ArgumentException($"No permission for the role '{roleId}'.");
        }

        public IEnumerator<DatabasePermission> GetEnumerator() => Items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DatabasePermission
    {
        internal Database Parent { get; set; }

        public string RoleID { get; set; }

        internal DatabasePermission Copy(Database parent) => new DatabasePermission { RoleID = RoleID, Parent = parent };

        /// <summary>Sends the permission to the server.</summary>
        public void Update()
        {
            Database stored = Parent.Stored;
            stored.DatabasePermissions.Items.RemoveAll(p => p.RoleID == RoleID);
            stored.DatabasePermissions.Items.Add(Copy(stored));
        }
    }

    public class XmlaResultCollection : IEnumerable<XmlaResult>
    {
        private readonly List<XmlaResult> items = new List<XmlaResult>();

        public bool ContainsErrors => items.Any(r => r.Messages.Count > 0);

        internal void Error(string description)
        {
            var result = new XmlaResult();
            result.Messages.Add(new XmlaMessage(description));
            items.Add(result);
        }

        public IEnumerator<XmlaResult> GetEnumerator() => items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class XmlaResult
    {
        public List<XmlaMessage> Messages { get; } = new List<XmlaMessage>();
    }

    public class XmlaMessage
    {
        internal XmlaMessage(string description) { Description = description; }

        public string Description { get; }
    }

    public class AmoException : Exception
    {
        public AmoException(string message) : base(message) { }
    }

    public class OutOfSyncException : AmoException
    {
        public OutOfSyncException(string message) : base(message) { }
    }

    public class OperationException : AmoException
    {
        public OperationException(string message) : base(message) { }
    }

    public class ResponseFormatException : AmoException
    {
        public ResponseFormatException(string message) : base(message) { }
    }

    public class ConnectionException : AmoException
    {
        public ConnectionException(string message) : base(message) { }
    }
}
