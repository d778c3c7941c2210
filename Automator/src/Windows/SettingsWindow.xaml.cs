/*
 * This is the code-behind for a settings dialog covering an HTTP proxy and a SQL Server
 * connection. Init copies stored values from Settings into the controls. The click handlers toggle
 * the credential fields, test a connection or run an embedded schema script. OK validates the
 * proxy port and then writes a WebProxy and a SqlConnectionStringBuilder back to Settings.
 * GetConnectionParams and GetWebProxy build those objects straight from the current control
 * values, and GetCryptedXML serialises the same values as XML before passing them to
 * Encryption.EncryptString.
 */
namespace Automator.Windows
{
    using System;
    using System.Data.SqlClient;
    using System.IO;
    using System.Net;
    using System.Windows;
    using System.Windows.Resources;
    using System.Xml.Linq;
    using Automator.Globals;
    using Automator.Runtime;
using Microsoft.Windows.Controls;
    using MessageBox = Microsoft.Windows.Controls.MessageBox;

    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow
    {
        public SettingsWindow()
        {
            InitializeComponent();
            // The handlers only read control state, so calling them directly with a null sender
            // makes the fields' enabled state match the initial check state before Init fills
            // anything.
            ChkAuth_Click(null, new RoutedEventArgs());
            DbRadioButton_Click(null, new RoutedEventArgs());
        }

        /// <summary>
        /// A null stored proxy or connection builder leaves the matching controls at their
        /// defaults.
        /// </summary>
        public void Init()
        {
            WebProxy proxy = Settings.Proxy;
            if (proxy != null)
            {
                edtHost.Text = proxy.Address.Host;
                edtPort.Text = proxy.Address.Port.ToString();
                chkBypass.IsChecked = proxy.BypassProxyOnLocal;

                if (proxy.Credentials != null)
                {
                    // GetCredential needs a URI and an auth scheme. A plain NetworkCredential
                    // returns itself for any URI and scheme, so this fixed URI only satisfies the
                    // signature.
                    NetworkCredential credentials = proxy.Credentials.GetCredential(new Uri("http://ya.ru"), "Basic");
                    if (credentials != null)
                    {
                        chkAuth.IsChecked = true;
                        // Re-run the toggle after checking the box so the username and password
                        // boxes become editable.
                        ChkAuth_Click(null, new RoutedEventArgs());
                        edtUsername.Text = credentials.UserName;
                        edtPassword.Password = credentials.Password;
                    }
                }
            }
            SqlConnectionStringBuilder connBuilder = Settings.SqlConnectionString;
            if (connBuilder != null)
            {
                edtDbServer.Text = connBuilder.DataSource;
                edtDbCatalog.Text = connBuilder.InitialCatalog;
                rbDbWindows.IsChecked = connBuilder.IntegratedSecurity;
                rbDbSqlServer.IsChecked = !connBuilder.IntegratedSecurity;
                edtDbLogin.Text = connBuilder.UserID;
                edtDbPassword.Password = connBuilder.Password;
                // Re-sync the login fields with the radio button that was just set, so they are
                // enabled only for SQL Server authentication.
                DbRadioButton_Click(null, new RoutedEventArgs());
            }
        }

        private void ChkAuth_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, and .Value assumes the box is never in the
            // indeterminate state.
            edtUsername.IsEnabled = chkAuth.IsChecked.Value;
            edtPassword.IsEnabled = chkAuth.IsChecked.Value;
        }

        private void BtnDefaultProxy_Click(object sender, RoutedEventArgs e)
        {
            // This asks the system proxy configuration which proxy it would use for an external
            // address, and copies that proxy's host and port into the fields.
            Uri destination = new Uri("http://yandex.ru");
            Uri proxy = WebRequest.GetSystemWebProxy().GetProxy(destination);
            // with no system proxy the destination itself comes back
            edtHost.Text = proxy.Equals(destination) ? string.Empty : proxy.Host;
            edtPort.Text = proxy.Equals(destination) ? string.Empty : proxy.Port.ToString();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ushort port;
            // The port is checked only when a host is given, and ushort gives the range 0 to
            // 65535. For example, "8080" passes, while "70000" or "abc" shows the error and keeps
            // the dialog open.
            if (!string.IsNullOrEmpty(edtHost.Text) && !ushort.TryParse(edtPort.Text, out port))
            {
                MessageBox.Show(this, "The proxy port must be a number from 0 to 65535", "Proxy", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Settings are written only after validation passes, and DialogResult true tells the
            // ShowDialog caller that OK was pressed.
            ApplySettings();
            DialogResult = true;
            Close();
        }

        private void ApplySettings()
        {
            // An empty host yields a null proxy and an empty server yields a null builder, so
            // clearing a field clears the stored setting.
            Settings.Proxy = GetWebProxy();
            Settings.SqlConnectionString = GetConnectionParams();
        }

        private void DbRadioButton_Click(object sender, RoutedEventArgs e)
        {
            // With Windows authentication the current account is used, so login and password are
            // editable only for SQL Server authentication.
            edtDbLogin.IsEnabled = rbDbSqlServer.IsChecked.Value;
            edtDbPassword.IsEnabled = rbDbSqlServer.IsChecked.Value;
        }

        private void BtnTestConnection_Click(object sender, RoutedEventArgs e)
        {
            // With no server entered the button does nothing, because GetConnectionParams would
            // return null here.
            if (!string.IsNullOrEmpty(edtDbServer.Text))
            {
                // The using block disposes of the connection whether Open succeeds or throws, and
                // any failure is shown through the exception message.
                using (SqlConnection connection = new SqlConnection(GetConnectionParams().ConnectionString))
                {
                    try
                    {
                        connection.Open();
                        MessageBox.Show(this, "Test successful", "Connection", MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, ex.Message, "Connection", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        private void BtnCreateSchema_Click(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(edtDbServer.Text))
            {
                // One try block covers opening the connection, loading the resource and running
                // the script, so any of those failures ends up in a single message box.
                try
                {
                    using (SqlConnection connection = new SqlConnection(GetConnectionParams().ConnectionString))
                    {
                        connection.Open();
                        using (SqlCommand cmd = new SqlCommand())
                        {
                            cmd.Connection = connection;
                            // This is a relative pack URI to schema.sql, which is compiled as a
                            // WPF resource into the Automator assembly.
                            Uri uri = new Uri("/Automator;component/Resources/schema.sql", UriKind.Relative);
                            StreamResourceInfo sr = Application.GetResourceStream(uri);
                            sr.Stream.Position = 0;

                            // read script as text
                            using (TextReader tr = new StreamReader(sr.Stream))
                            {
                                cmd.CommandText = tr.ReadToEnd();
                            }

                            // The whole script is sent as one batch, and ExecuteNonQuery does not
                            // split on GO separators, so the script has to run as a single batch.
                            cmd.ExecuteNonQuery();
                            MessageBox.Show(this, "Schema created", "Connection", MessageBoxButton.OK, MessageBoxImage.Information);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, "Connection", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// The XML is built from the controls rather than from Settings. Proxy credentials are
        /// blanked when auth is unchecked, but the database login and password are written even
        /// under Windows authentication.
        /// </summary>
        public string GetCryptedXML()
        {
            XDeclaration declaration = new XDeclaration("1.0", "utf-8", "yes");
            XDocument document = new XDocument(declaration, new XComment("Automator Settings File"),
                new XElement("Settings",
                    new XElement("Proxy",
                        new XAttribute("Host", edtHost.Text),
                        new XAttribute("Port", edtPort.Text),
                        new XAttribute("BypassOnLocal", chkBypass.IsChecked.Value),
                        new XAttribute("Username", chkAuth.IsChecked.Value ? edtUsername.Text : string.Empty),
                        new XAttribute("Password", chkAuth.IsChecked.Value ? edtPassword.Password : string.Empty)),
                    new XElement("Database",
                        new XAttribute("Server", edtDbServer.Text),
                        new XAttribute("Catalog", edtDbCatalog.Text),
                        new XAttribute("IntegratedSecurity", rbDbWindows.IsChecked.Value),
                        new XAttribute("Username", edtDbLogin.Text),
                        new XAttribute("Password", edtDbPassword.Password))
            ));
            return Encryption.EncryptString(document.ToString());
        }

        private SqlConnectionStringBuilder GetConnectionParams()
        {
            // When a server is given, a builder is returned even if the catalog or login is empty,
            // and ApplicationName labels the connection's session on the server.
            if (!string.IsNullOrEmpty(edtDbServer.Text))
            {
                return new SqlConnectionStringBuilder()
                       	{
                       	    ApplicationName = "Automator",
                       	    DataSource = edtDbServer.Text,
                       	    InitialCatalog = edtDbCatalog.Text,
                       	    IntegratedSecurity = rbDbWindows.IsChecked.Value,
                       	    UserID = edtDbLogin.Text,
                       	    Password = edtDbPassword.Password
                       	};
            }
            return null;
        }

        private WebProxy GetWebProxy()
        {
            if (!string.IsNullOrEmpty(edtHost.Text))
            {
                // Convert.ToInt32 throws on a non-numeric port. Reached through OK, a non-empty
                // host means the port has already passed the ushort check.
                WebProxy proxy = new WebProxy(edtHost.Text, Convert.ToInt32(edtPort.Text))
                                     {
                                         BypassProxyOnLocal = chkBypass.IsChecked.Value
                                     };

                // Credentials are attached only when auth is checked, so Init later finds none and
                // leaves the auth box unchecked.
                if (chkAuth.IsChecked.Value)
                    proxy.Credentials = new NetworkCredential(edtUsername.Text, edtPassword.Password);

                return proxy;
            }
            return null;
        }
    }
}
