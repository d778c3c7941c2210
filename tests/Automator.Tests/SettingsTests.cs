/*
 * Round-trips the static Settings proxy and SQL connection string through settings.xml in
 * Environment.xmlDir. It also checks that the saved text contains neither password nor the proxy
 * host name. The tests write the real settings file, so the constructor keeps its earlier text,
 * and Dispose puts that text back, or deletes the file if there was none. Dispose then clears both
 * static settings so one test's values cannot reach another.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using Automator.Runtime;
using Xunit;

namespace Automator.Tests
{
    /// <summary>
    /// The SQL Server and Proxy wizards save the settings; the next start reads them back.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        private readonly string _file = Path.Combine(Automator.Runtime.Environment.xmlDir, "settings.xml");
        private readonly string _userFile;

        public SettingsTests()
        {
            // Null means no settings file existed before the test, and Dispose uses this to choose
            // between restoring and deleting.
            _userFile = File.Exists(_file) ? File.ReadAllText(_file) : null;
        }

        public void Dispose()
        {
            if (_userFile != null)
                File.WriteAllText(_file, _userFile);
            else
                File.Delete(_file);
            Settings.Proxy = null;
            Settings.SqlConnectionString = null;
        }

        private static void SaveAndReadBack()
        {
            Settings.SaveSettings();
            // Clearing both statics before reading proves that the values asserted afterwards came
            // from the file, not from what the setters left in memory.
            Settings.Proxy = null;
            Settings.SqlConnectionString = null;
            Settings.ReadSettings(File.ReadAllText(Path.Combine(Automator.Runtime.Environment.xmlDir, "settings.xml")));
        }

        [Fact]
        public void SavedSettingsComeBackAndKeepNoPasswordInPlainText()
        {
            Settings.Proxy = new WebProxy("proxy.test", 3128) { BypassProxyOnLocal = true, Credentials = new NetworkCredential("joe", "proxy-secret") };
            Settings.SqlConnectionString = new SqlConnectionStringBuilder { DataSource = "dbhost", InitialCatalog = "Automator", IntegratedSecurity = false, UserID = "sa", Password = "db-secret" };

            SaveAndReadBack();

            string text = File.ReadAllText(_file);
            // Both passwords contain "secret", so this one check covers the proxy and database
            // passwords; the next check shows the proxy host is not stored as plain text either.
            Assert.DoesNotContain("secret", text);
            Assert.DoesNotContain("proxy.test", text);
            Assert.Equal("proxy.test", Settings.Proxy.Address.Host);
            Assert.Equal(3128, Settings.Proxy.Address.Port);
            Assert.True(Settings.Proxy.BypassProxyOnLocal);
            NetworkCredential credentials = Settings.Proxy.Credentials.GetCredential(new Uri("http://proxy.test"), "Basic");
            Assert.Equal("joe", credentials.UserName);
            Assert.Equal("proxy-secret", credentials.Password);
            Assert.Equal("dbhost", Settings.SqlConnectionString.DataSource);
            Assert.Equal("Automator", Settings.SqlConnectionString.InitialCatalog);
            Assert.False(Settings.SqlConnectionString.IntegratedSecurity);
            Assert.Equal("sa", Settings.SqlConnectionString.UserID);
            Assert.Equal("db-secret", Settings.SqlConnectionString.Password);
        }

        [Fact]
        public void NoProxyAndNoServerComeBackAsNone()
        {
            // Nothing is set here, so this relies on both settings being null at start, as Dispose
            // leaves them.
            SaveAndReadBack();

            Assert.Null(Settings.Proxy);
            Assert.Null(Settings.SqlConnectionString);
        }

        [Fact]
        public void ProxyWithoutAuthenticationHasNoCredentials()
        {
            Settings.Proxy = new WebProxy("proxy.test", 8080);
            Settings.SqlConnectionString = new SqlConnectionStringBuilder { DataSource = "dbhost", IntegratedSecurity = true };

            SaveAndReadBack();

            Assert.Null(Settings.Proxy.Credentials);
            Assert.False(Settings.Proxy.BypassProxyOnLocal);
            Assert.True(Settings.SqlConnectionString.IntegratedSecurity);
        }
    }
}
