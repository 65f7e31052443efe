/*
 * Deploys a dacpac schema to a named SQL Server database, then runs stored procedures in that
 * database to add users. Results are reported as true or false, and the details go into a shared
 * message list instead of being thrown. An RDB instance holds the server connection string, the
 * database name and the dacpac path, and every instance method reads them. ProcessDacPac passes
 * the connection string to DacServices unchanged. AddAdminUser and AddOLAPdbReaderToRDB append an
 * Initial Catalog so their procedures run inside the deployed database. The static
 * IsDBconnectionSuccess only tests whether a connection string opens.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using Microsoft.SqlServer.Dac;
using System.Windows.Forms;
using CPsrvSetup.Messages;

namespace CPsrvSetup
{
    public class RDB
    {
        private string databaseName;
        private string dacpacName;
        private string connectionString;

        /// <summary>
        /// Messages accumulate in call order across every method and are never cleared here.
        /// Setting this to null would make the next Add throw.
        /// </summary>
        public List<string> MessageList { get; set; }

        /// <summary>
        /// The strings are stored without checks. The user methods append ";Initial Catalog=" plus
        /// dbName to connString, so "Data Source=srv" with "db1" becomes "Data Source=srv;Initial
        /// Catalog=db1".
        /// </summary>
        public RDB(string connString, string dbName, string dcpName)
        {
            MessageList = new List<string>();

            connectionString = connString;
            databaseName = dbName;
            dacpacName = dcpName;
        }

        #region database schema
        /// <summary>
        /// Processes Dacpac file.
        /// </summary>
        public bool ProcessDacPac()
        {
            // Stays true unless loading or deploying throws. Deployment warnings reported through
            // the Message event do not change it.
            bool returnValue = true;

            MessageList.Add("*** Start of processing for " + databaseName);

            DacDeployOptions ddo = new DacDeployOptions()
            {
                BlockOnPossibleDataLoss = false // allow database changes to overwrite the db schema
            };

            DacServices ds = new DacServices(connectionString);
            // The handler is attached before Deploy so each message DacServices raises during the
            // deployment follows the start line in MessageList.
            ds.Message += (s, e) =>
            {
                MessageList.Add(e.Message.Message);
            };

            try
            {
                // process the dacpac file (i.e. update the database schema)
                using (DacPackage dp = DacPackage.Load(dacpacName))
                {
                    // Passing true as upgradeExisting lets Deploy update a database that already
                    // exists instead of failing.
                    ds.Deploy(dp, databaseName, true, ddo);
                }
            }
            catch (Exception ee)
            {
                // Any exception lands here, including a missing or unreadable dacpac file, and
                // only its message text is kept.
                returnValue = false;
                MessageList.Add(ee.Message);
            }

            return returnValue;
        }
        #endregion database schema

        /// <summary>
        /// Only a SqlException during Open gives false. Exceptions of other types, such as an
        /// invalid connection string format, reach the caller.
        /// </summary>
        public static bool IsDBconnectionSuccess(string conStr)
        {
            // check for db connection;
            using (SqlConnection conn = new SqlConnection(conStr))
            {
                try
                {
                    conn.Open();

                    return true;
                }
                catch (SqlException)
                {
                    return false;
                }
            }
        }

        public bool AddAdminUser(string userDomain, string userLogin)
        {
            bool retVal = true;

            using (SqlConnection conn = new SqlConnection($"{connectionString};Initial Catalog={databaseName}"))
            {
                // Open sits outside the try, so a failed connection throws to the caller instead
                // of returning false with a message.
                conn.Open();

                try
                {
                    SqlCommand cmd = new SqlCommand("dbo.UserCreate", conn)
                    {
                        CommandType = CommandType.StoredProcedure
                    };

                    cmd.Parameters.AddWithValue("@UserLogin", $@"{userDomain}\{userLogin}");
                    cmd.Parameters.AddWithValue("@pwd", "");
                    cmd.Parameters.AddWithValue("@CompId", "NA");
                    cmd.Parameters.AddWithValue("@Name", "Administrator");
                    cmd.Parameters.AddWithValue("@Tel", "");
                    cmd.Parameters.AddWithValue("@Email", "");
                    cmd.Parameters.AddWithValue("@Role", 1);

                    // This parameter receives the procedure's RETURN code, and the code below
                    // reads it after execution.
                    cmd.Parameters.Add("@retValue", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                    cmd.ExecuteNonQuery();

                    int? value = (int?)cmd.Parameters["@retValue"].Value;
                    // Only return codes 9 and 10 count as success; null or any other code adds
                    // the failure message and gives false.
                    if (value == null || (value != 9 && value != 10))
                    {
                        MessageList.Add(MsgStrings.FailedAddAdminUsertoRDB);
                        retVal = false;
                    }
                }
                catch (SqlException ee)
                {
                    MessageList.Add(MsgStrings.FailedAddAdminUsertoRDB);
                    MessageList.Add(ee.Message);
                    retVal = false;
                }

                conn.Close();
            }

            return retVal;
        }

        public bool AddOLAPdbReaderToRDB(string userLogin)
        {
            bool retVal = true;

            using (SqlConnection conn = new SqlConnection($"{connectionString};Initial Catalog={databaseName}"))
            {
                conn.Open();

                try
                {
                    SqlCommand cmd = new SqlCommand("dbo.CreateASreader", conn)
                    {
                        CommandType = CommandType.StoredProcedure
                    };

                    // The login is passed exactly as given, with no domain prefix added as in
                    // AddAdminUser.
                    cmd.Parameters.AddWithValue("@UserLogin", userLogin);

                    cmd.Parameters.Add("@retValue", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                    // Any return code other than null, 5 or 2, for example 0 or 7, leaves retVal
                    // true.
                    cmd.ExecuteNonQuery();

                    int? value = (int?)cmd.Parameters["@retValue"].Value;
                    // Return codes 5 and 2 each add their own message, and null adds the general
                    // one; each of these cases gives false.
                    if (value == null)
                    {
                        // Each message format takes databaseName as argument 0 and userLogin as
                        // argument 1.
                        MessageList.Add(string.Format(MsgStrings.FailedCreateASreader, databaseName, userLogin));
                        retVal = false;
                    }
                    else if (value == 5)
                    {
                        MessageList.Add(string.Format(MsgStrings.FailedCreateASreaderLogin, databaseName, userLogin));
                        retVal = false;
                    }
                    else if (value == 2)
                    {
                        MessageList.Add(string.Format(MsgStrings.FailedCreateASreaderUser, databaseName, userLogin));
                        retVal = false;
                    }
                }
                catch (SqlException ee)
                {
                    MessageList.Add(string.Format(MsgStrings.FailedCreateASreader, databaseName, userLogin));
                    MessageList.Add(ee.Message);
                    retVal = false;
                }

                conn.Close();
            }

            return retVal;
        }
    }
}
