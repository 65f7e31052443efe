/*
 * These tests build the CPserverSetup form and check its start state. They cover the default
 * database names, the title ending with the assembly's informational version, and the account
 * fields becoming read-only while the current-user box is checked.
 */
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace CPsrvSetup.Tests
{
    // Needs a display (Xvfb under .ci/run).
    public class WindowTests
    {
        /// <summary>
        /// Find searches by control name at any depth, and indexing the empty result throws
        /// IndexOutOfRangeException when no control has that name.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

        [Fact]
        public void WindowStartsWithDefaultNamesAndVersionInTitle()
        {
            using (var form = new CPserverSetup())
            {
                Assert.Equal("CPserver", Find<TextBox>(form, "tb_RDBname").Text);
                Assert.Equal("CPserver", Find<TextBox>(form, "tb_ASname").Text);
                form.Show();
                string version = typeof(CPserverSetup).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion;
                Assert.EndsWith(", Version: " + version, form.Text);
                form.Close();
            }
        }

        [Fact]
        public void UseCurrentUserLocksAndUnlocksTheAccountFields()
        {
            using (var form = new CPserverSetup())
            {
                var fields = new[] { Find<TextBox>(form, "tb_Domain"), Find<TextBox>(form, "tb_Login"), Find<TextBox>(form, "tb_Pwd") };
                var useCurrentUser = Find<CheckBox>(form, "cb_UseCurrentUser");
                // Setting Checked raises the box's CheckedChanged event, so the read-only state
                // changes without any click.
                useCurrentUser.Checked = true;
                Assert.All(fields, f => Assert.True(f.ReadOnly));
                useCurrentUser.Checked = false;
                Assert.All(fields, f => Assert.False(f.ReadOnly));
            }
        }
    }
}
