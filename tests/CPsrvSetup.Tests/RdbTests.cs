/*
 * These tests check that RDB fails without throwing when no server can be reached. ProcessDacPac
 * returns false and logs its start line first and the error last, and IsDBconnectionSuccess
 * returns false.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Xunit;

namespace CPsrvSetup.Tests
{
    // No SQL Server listens on port 1 of this machine, so every connection fails.
    public class RdbTests
    {
        private const string Unreachable = "Data Source=localhost,1;Integrated Security=SSPI;Connect Timeout=2;Pooling=false";
        private static readonly string Dacpac = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts", "CPserver.dacpac");

        [Fact]
        public void ProcessDacPacReportsTheConnectionError()
        {
            var rdb = new RDB(Unreachable, "CPserver", Dacpac);

            Assert.False(rdb.ProcessDacPac());

            // The expected text comes from opening the same connection string directly, so the
            // assertion follows whatever message SqlClient gives rather than a fixed wording.
            string connectionError = Assert.Throws<SqlException>(() => new SqlConnection(Unreachable).Open()).Message;
            Assert.Equal("*** Start of processing for CPserver", rdb.MessageList.First());
            Assert.Equal(connectionError, rdb.MessageList.Last());
        }

        [Fact]
        public void ProcessDacPacReportsAMissingPackage()
        {
            string missing = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scripts", "Missing.dacpac");
            var rdb = new RDB(Unreachable, "CPserver", missing);

            Assert.False(rdb.ProcessDacPac());
            // Only the path is checked, so the wording around it is free.
            Assert.Contains(missing, rdb.MessageList.Last());
        }

        [Fact]
        public void UnreachableServerIsNoConnection()
        {
            Assert.False(RDB.IsDBconnectionSuccess(Unreachable));
        }
    }
}
