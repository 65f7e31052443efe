/*
 * Connects to an Analysis Services server through AMO and builds a database from a zipped XMLA
 * script. The database ID, name and data-source connection string in the script are rewritten
 * before it runs. SaveRolesAndUsers keeps a database's roles, members and permissions in instance
 * fields, and RestoreRolesAndUsers adds them back later, so roles must be saved before CreateASdb
 * drops that database. The service account is looked up through WMI. Most failures go into
 * MessageList instead of being thrown, and a failed connection leaves the server null, so every
 * public method then does nothing and returns its default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Ionic.Zip;
using Microsoft.AnalysisServices;
using CPsrvSetup.Messages;

namespace CPsrvSetup  
{
    class SSAS
    {
        /// <summary>
        /// Null when ServerConnect failed; each method checks this before using the server.
        /// </summary>
        private Server serverSSAS;
        private readonly string rdbConStr;
        private readonly string rdbName;
        /// <summary>
        /// Only ever appended to by this class, so messages from successive calls pile up until the
        /// caller clears the list.
        /// </summary>
        public List<string> MessageList { get; set; }
        /// <summary>
        /// Filled by SaveRolesAndUsers and read by RestoreRolesAndUsers; while null, restore does
        /// nothing.
        /// </summary>
        private List<Role> roles;
        /// <summary>
        /// Keyed by the saved Role objects; the value is null when the role had no readable
        /// database permission.
        /// </summary>
        private Dictionary<Role, DatabasePermission> rolesPerm;
        private Dictionary<Role, List<RoleMember>> rolesMemb;
        private DatabasePermissionCollection perm;
        private List<DatabasePermission> permList;
       /// <summary>
       /// Connects at once, so a bad connection string surfaces here as a message box rather than
       /// an exception.
       /// </summary>
       public SSAS(string constr, string RDBconstr, string RDBname)
        {
            MessageList = new List<string>();
            serverSSAS = ServerConnect(constr);
            rdbConStr = RDBconstr;
            rdbName = RDBname;
        }

        /// <summary>
        /// Returns a connected Server, or null after showing a message box for any exception raised
        /// while connecting.
        /// </summary>
        public static Server ServerConnect(string strStringConnection)
        {
            Server srv = new Server();
            try
            {
                srv.Connect(strStringConnection);
            }
            catch (AmoException ex)
            {
                MessageBox.Show(MsgStrings.AS_con_AMOerror + ex.ToString(), MsgStrings.AS_msgHeader);
                srv = null;
            }
            catch (Exception ex)
            {
                MessageBox.Show(MsgStrings.AS_con_GeneralError + ex.ToString(), MsgStrings.AS_msgHeader);
                srv = null;
            }
            return srv;
        }

        /// <summary>
        /// Returns true only when the rewritten script executes without XMLA errors. It returns
        /// false when not connected, when the script format is rejected, or when an AMO exception
        /// occurs. Other exceptions, such as a missing zip file or malformed XML, reach the caller.
        /// </summary>
        public bool CreateASdb(string ASdbZipFile, string ASdbName)
        {
            bool res = false;
            if (serverSSAS != null && serverSSAS.Connected)
            {
                try
                {
                    string script;
                    using (ZipFile zip = ZipFile.Read(ASdbZipFile))
                    using (MemoryStream memstream = new MemoryStream())
                    {
                        // Only the first zip entry is read. Extract leaves the stream at its end,
                        // so the position is reset before reading.
                        zip.Entries.First().Extract(memstream);
                        memstream.Position = 0;
                        StreamReader sr = new StreamReader(memstream);
                        script = sr.ReadToEnd();
                        sr.Dispose();
                    }
                    if (ChangeDBnameAndConnStr(ref script, ASdbName))
                    {
                        // Names are compared case-insensitively. Only the first match is dropped,
                        // after the script has been read and checked and before it runs, so that
                        // script can never collide with an existing database.
                        foreach (Database db in serverSSAS.Databases)
                        {
                            if (db.Name.ToLower() == ASdbName.ToLower())
                            {
                                db.Drop();
                                break;
                            }
                        }
                        // The whole rewritten script runs as one XMLA request; errors come back in
                        // the result rather than as exceptions.
                        XmlaResultCollection result = serverSSAS.Execute(script);
                        if (result != null && !result.ContainsErrors)
                        {
                            res = true;
                        }
                        else
                        {
                            MessageList.Add(MsgStrings.AS_dbcreateError_DetailedResponse);
                            // Collects the description of every message in every result after the
                            // header line.
                            foreach (XmlaResult r in result)
                            {
                                foreach (XmlaMessage m in r.Messages)
                                {
                                    MessageList.Add(m.Description);
                                }
                            }
                        }
                    }
                }
                catch (OutOfSyncException ex)
                {
                    MessageList.Add(MsgStrings.AS_dbcreateError_OutOfSync + ex.ToString() + "\r\n");
                }
                catch (OperationException ex)
                {
                    // Only this exception type also interrupts the user with a message box.
                    MessageBox.Show(MsgStrings.AS_dbcreateError_Operational + ex.ToString(), MsgStrings.AS_msgHeader);
                    MessageList.Add(MsgStrings.AS_dbcreateError_Operational + ex.ToString() + "\r\n");
                }
                catch (ResponseFormatException ex)
                {
                    MessageList.Add(MsgStrings.AS_dbcreateError_ResponseFormat + ex.ToString() + "\r\n");

                }
                catch (ConnectionException ex)
                {
                    MessageList.Add(MsgStrings.AS_dbcreateError_Coonection + ex.ToString() + "\r\n");

                }
                catch (AmoException ex)
                {
                    MessageList.Add(MsgStrings.AS_dbcreateError_AMO + ex.ToString() + "\r\n");
                }
            }
            return res;
        }

        /// <summary>
        /// The script is accepted only when exactly one Database element and exactly one
        /// ConnectionString element appear anywhere in the document. Any other count is reported
        /// and gives false, leaving xmlaScript untouched.
        /// </summary>
        private bool ChangeDBnameAndConnStr(ref string xmlaScript, string newName)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlaScript);
            XmlNodeList db = doc.GetElementsByTagName("Database");
            XmlNodeList connectionstrings = doc.GetElementsByTagName("ConnectionString");
            if (db.Count == 1 && connectionstrings.Count == 1)
            {
                // For this name the script's own ID and Name are kept as they are. Other names
                // replace the text of the Database element's direct ID and Name children.
                if (newName != "CPserver")
                {
                    foreach (XmlNode node in db[0].ChildNodes)
                    {
                        if (node.Name == "ID" || node.Name == "Name")
                        {
                            if (node.InnerText != newName)
                            {
                                node.InnerText = newName;
                            }
                        }
                    }
                }
                // Example: with rdbConStr "Data Source=srv;Integrated Security=SSPI" and rdbName
                // "CP" the result is "Provider=SQLNCLI11.1;Data Source=srv;Integrated
                // Security=SSPI;Initial Catalog=CP".
                connectionstrings[0].InnerText = string.Format("Provider=SQLNCLI11.1;{0};Initial Catalog={1}", rdbConStr, rdbName);
                // The reformatted XML replaces the caller's script only after both edits succeed.
                xmlaScript = doc.OuterXml;
            }
            else
            {
                MessageList.Add("AS database script has wrong format.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the first database whose name matches case-insensitively. If none matches, nothing
        /// is stored. The collections are created once and then appended to, so roles saved by
        /// earlier calls are kept.
        /// </summary>
        public void SaveRolesAndUsers(string ASdbName)
        {
            if (serverSSAS != null)
            {
                foreach (Database adb in serverSSAS.Databases)
                {
                    if (adb.Name.ToLower() == ASdbName.ToLower())
                    {
                        perm = adb.DatabasePermissions;
                        if (roles == null)
                        {
                            roles = new List<Role>();
                        }
                        if (permList == null)
                        {
                            permList = new List<DatabasePermission>();
                        }
                        if (rolesPerm == null)
                        {
                            rolesPerm = new Dictionary<Role, DatabasePermission>();
                        }
                        if (rolesMemb == null)
                        {
                            rolesMemb = new Dictionary<Role, List<RoleMember>>();
                        }
                        foreach (Role r in adb.Roles)
                        {
                            roles.Add(r);
                            DatabasePermission dp = null;
                            try
                            {
                                // A lookup that throws is treated as "no permission", and the role
                                // is later restored without one.
                                dp = adb.DatabasePermissions.GetByRole(r.ID);
                            }
                            catch (Exception)
                            {
                            }
                            rolesPerm.Add(r, dp);
                            // A new list holding the same RoleMember objects, so the members can
                            // be re-added to the role created on restore.
                            List<RoleMember> rMemb = new List<RoleMember>();
                            foreach (RoleMember rm in r.Members)
                                rMemb.Add(rm);
                            rolesMemb.Add(r, rMemb);
                        }
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Does nothing unless SaveRolesAndUsers ran first. A failure is added to MessageList and
        /// gives false; the roles after a role that fails are still restored.
        /// </summary>
        public bool RestoreRolesAndUsers(string ASdbName)
        {
            bool res = true;
            try
            {
                if (roles != null && !string.IsNullOrEmpty(ASdbName))
                {
                    Database db = null;
                    // Reloads the server's metadata before searching, so the database made by
                    // CreateASdb can be found by name.
                    serverSSAS.Refresh(true);
                    foreach (Database adb in serverSSAS.Databases)
                    {
                        if (adb.Name.ToLower() == ASdbName.ToLower())
                        {
                            db = adb;
                            break;
                        }
                    }
                    if (db != null)
                    {
                        foreach (Role role in roles)
                        {
                            try
                            {
                                // Recreated with the saved name and ID. The members are added
                                // before the single Update that sends the role to the server.
                                Role newRole = db.Roles.Add(role.Name, role.ID);
                                foreach (RoleMember m in rolesMemb[role])
                                {
                                    newRole.Members.Add(m);
                                }
                                newRole.Update();
                                if (rolesPerm[role] != null)
                                {
                                    // Add returns the new permission's index, which is used to
                                    // send that permission to the server.
                                    int p = db.DatabasePermissions.Add(rolesPerm[role]);
                                    db.DatabasePermissions[p].Update();
                                }
                            }
                            catch (Exception ex)
                            {
                                MessageList.Add($"Failed to restore role {role.Name}: {ex.Message}");
                                res = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageList.Add($"Failed to restore roles: {ex.Message}");
                res = false;
            }
            return res;
        }

        /// <summary>
        /// Builds the service name from the instance part of the server name. For example, "host"
        /// gives MSSQLServerOLAPService and "host\INST" gives MSOLAP$INST, and anything after a
        /// second backslash is ignored. The method returns the logon account of the first matching
        /// Windows service, or an empty string when there is none or no connection.
        /// </summary>
        public string GetASserviceAccount(string ASserver)
        {
            string result = string.Empty;
            if (serverSSAS != null)
            {
                string[] parts = ASserver.Split('\\');
                string serviceName = "MSSQLServerOLAPService";
                if (parts.Length > 1)
                {
                    serviceName = string.Format("MSOLAP${0}", parts[1]);
                }
                // Escapes backslashes and single quotes so the name can sit inside the quoted WQL
                // string literal.
                string safeName = serviceName.Replace("\\", "\\\\").Replace("'", "\\'");
                string cmd = string.Format("select name, startname from Win32_Service where name = '{0}'", safeName);
                using (var searcher = new ManagementObjectSearcher(new SelectQuery(cmd)))
                {
                    searcher.Get();
                    foreach (var service in searcher.Get())
                    {
                        // startname is the account the service runs under.
                        result = service["startname"].ToString();
                        break;
                    }
                }
            }
            return result;
        }

    }
}
