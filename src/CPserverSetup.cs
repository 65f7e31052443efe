/*
 * Runs a setup dialog that deploys a relational database and an analysis database from files in a
 * Scripts folder next to the executable. GetConnectionStrings turns the text boxes into the two
 * connection strings kept in conString and conStringAS, and both buttons call it first, because
 * the RDB and SSAS helpers read those fields. Installing goes through a fixed chain: test both
 * connections, deploy the dacpac, add the admin user, save roles, create the analysis database
 * from the zip, restore roles, then grant the service account read access. Each step runs only if
 * the one before it succeeded, and progress and error messages are written to TB_Info.
 */
using Microsoft.SqlServer.Dac;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CPsrvSetup.Messages;
using CPsrvSetup.Properties;

namespace CPsrvSetup
{
    public partial class CPserverSetup : Form
    {
        /// <summary>
        /// Set together by GetConnectionStrings: conString is for the relational server,
        /// conStringAS for the analysis server.
        /// </summary>
        private string conString;
        private string conStringAS;
        #region Constructor and Form UI routines
        public CPserverSetup()
        {
            InitializeComponent();
            // Both database names default to the same value, and the user can change them before
            // installing.
            tb_RDBname.Text = "CPserver";
            tb_ASname.Text = "CPserver";
        }
        #endregion
        #region UI Button Event handlers
        private void bt_Install_Click(object sender, EventArgs e)
        {
            // Clears earlier output so TB_Info only shows messages from this run.
            TB_Info.Text = string.Empty;
            if (GetConnectionStrings())
            {
                // When a connection test fails, this handler shows nothing further itself and
                // simply stops.
                if (RDB.IsDBconnectionSuccess(conString))
                {
                    if (SSAS.ServerConnect(conStringAS) != null)
                    {
                        // Continue as both connections succeeded
                        if (!string.IsNullOrEmpty(tb_RDBname.Text))
                        {
                            if (!string.IsNullOrEmpty(tb_ASname.Text))
                            {
                                Cursor.Current = Cursors.WaitCursor;

                                TB_Info.Text = MsgStrings.ProcStart + "\r\n";
                                // Pumps pending messages so the start text is painted before the
                                // long, blocking deployment begins on the UI thread.
                                Application.DoEvents();
                                // Deploy RDB, ASdb & Put Users
                                string mypath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                                string DBname = tb_RDBname.Text;
                                // The dacpac and zip paths are built from the folder of the
                                // running assembly, not the working directory.
                                string dacpac = Path.Combine(mypath, @"Scripts\CPserver.dacpac");
                                var rdb = new RDB(conString, DBname, dacpac);
                                if (rdb.ProcessDacPac())
                                {
                                    var adminUser = GetUserLogin();
                                    if (rdb.AddAdminUser(adminUser.Key, adminUser.Value))
                                    {
                                        string ASdbName = tb_ASname.Text;
                                        string srcCPdb_path = Path.Combine(mypath, @"Scripts\CPserver.zip");
                                        // The analysis helper gets the relational connection
                                        // string and database name as well as its own connection
                                        // string.
                                        var ssas = new SSAS(conStringAS, conString, DBname);
                                        // Roles are saved before CreateASdb runs, and
                                        // RestoreRolesAndUsers is called only when creation
                                        // returns true, so this order must be kept.
                                        ssas.SaveRolesAndUsers(ASdbName);
                                        if (ssas.CreateASdb(srcCPdb_path, ASdbName))
                                        {
                                            // A failed restore prints the helper's messages but
                                            // does not stop the install. It only turns the final
                                            // result into a warning.
                                            bool rolesRestored = ssas.RestoreRolesAndUsers(ASdbName);
                                            if (!rolesRestored)
                                                foreach (string msgElem in ssas.MessageList)
                                                    TB_Info.Text += msgElem + "\r\n";
                                            // The service account lookup uses the OLAP server
                                            // name. An empty result, a failed reader grant or a
                                            // role that was not restored ends with warnings while
                                            // the deployed databases stay in place.
                                            string ASserviceAccount = ssas.GetASserviceAccount(tb_AServer.Text);
                                            if (!string.IsNullOrEmpty(ASserviceAccount))
                                            {
                                                // The reader grant is evaluated first, so it still
                                                // runs when rolesRestored is false; either failure
                                                // gives the warning message.
                                                if (rdb.AddOLAPdbReaderToRDB(ASserviceAccount) && rolesRestored)
                                                    TB_Info.Text += MsgStrings.ProcFinishedSuccessfully;
                                                else TB_Info.Text += MsgStrings.ProcFinishedWithWarnings;

                                            }
                                            else // Domain or Machine account is not found
                                            {
                                                TB_Info.Text += MsgStrings.FailedToFindASserviceAccount;
                                                TB_Info.Text += MsgStrings.ProcFinishedWithWarnings;
                                            }
                                        }
                                        else
                                            foreach (string msgElem in ssas.MessageList)
                                                TB_Info.Text += msgElem + "\r\n";
                                    }
                                    else
                                        foreach (string msgElem in rdb.MessageList)
                                            TB_Info.Text += msgElem + "\r\n";
                                }
                                else
                                {
                                    // A failed dacpac deployment adds a fixed line ahead of the
                                    // helper's own messages.
                                    TB_Info.Text +=  "Failed to create DB \r\n";
                                    foreach (string msgElem in rdb.MessageList)
                                        TB_Info.Text += msgElem + "\r\n";
                                }
                                // Restores the cursor on every path that entered the deployment
                                // branch, whatever the outcome.
                                Cursor.Current = Cursors.Default;
                                Application.DoEvents();
                            }
                            else
                            {
                                MessageBox.Show(MsgStrings.EmptyASname, "!");
                            }
                        }
                        else
                        {
                            MessageBox.Show(MsgStrings.EmptyDBname,"!");
                        }
                    }
                }
            }

        }


        private void bt_Cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs the same validation and connection tests as Install but deploys nothing, and
        /// reports only on full success.
        /// </summary>
        private void bt_CheckConn_Click(object sender, EventArgs e)
        {
            if (GetConnectionStrings())
            {
                if (RDB.IsDBconnectionSuccess(conString))
                {
                    if (SSAS.ServerConnect(conStringAS) != null)
                    {
                        MessageBox.Show(MsgStrings.ConnectionSuccess, "OK");
                    }
                }
            }
        }
        #endregion

        #region Auxilary Methods
        /// <summary>
        /// Returns a domain and name pair. With the checkbox set it is the Windows identity running
        /// the app, otherwise the Domain and Login boxes as typed, without checking that they are
        /// empty.
        /// </summary>
        private KeyValuePair<string, string> GetUserLogin()
        {
            KeyValuePair<string, string> login;
            if (cb_UseCurrentUser.Checked)
                login = new KeyValuePair<string, string>(Environment.UserDomainName, Environment.UserName);
            else
                login = new KeyValuePair<string, string>(tb_Domain.Text, tb_Login.Text);
            return login;
        }

        private bool GetConnectionStrings()
        {
            if (cb_UseCurrentUser.Checked)
            {
                conString = new DbConnectionStringBuilder { { "Data Source", tb_RDBserver.Text }, { "Integrated Security", "SSPI" } }.ConnectionString;
                conStringAS = new DbConnectionStringBuilder { { "Data Source", tb_AServer.Text }, { "Integrated Security", "SSPI" } }.ConnectionString;
            }
            else
            {
                if (string.IsNullOrEmpty(tb_Domain.Text))
                {
                    MessageBox.Show(MsgStrings.DomainIsEmpty, MsgStrings.RDB_msgHeader);
                    return false;
                }
                conString = new DbConnectionStringBuilder { { "Data Source", tb_RDBserver.Text }, { "Integrated Security", "SSPI" }, { "User ID", $@"{tb_Domain.Text}\{tb_Login.Text}" }, { "Password", tb_Pwd.Text } }.ConnectionString;
                conStringAS = new DbConnectionStringBuilder { { "Data Source", tb_AServer.Text }, { "Integrated Security", "SSPI" }, { "User ID", $@"{tb_Domain.Text}\{tb_Login.Text}" }, { "Password", tb_Pwd.Text } }.ConnectionString;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Only makes the credential boxes read-only. Their text stays, and GetConnectionStrings
        /// and GetUserLogin ignore it while the box is checked.
        /// </summary>
        private void cb_UseCurrentUser_CheckedChanged(object sender, EventArgs e)
        {
            if (cb_UseCurrentUser.Checked)
            {
                tb_Domain.ReadOnly = true;
                tb_Login.ReadOnly = true;
                tb_Pwd.ReadOnly = true;
            }
            else
            {
                tb_Domain.ReadOnly = false;
                tb_Login.ReadOnly = false;
                tb_Pwd.ReadOnly = false;
            }
        }

        private void CPserverSetup_Load(object sender, EventArgs e)
        {
            
            // Adds the product version to the title from the designer resources once, when the
            // form loads.
            this.Text = $"{this.Text}, Version: {Application.ProductVersion}";
        }
    }
}
