using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Xml.Linq;
using Automator.Globals;

namespace Automator.Runtime
{
    /// <summary>
    /// The proxy and the SQL Server connection, kept encrypted in settings.xml in the user's data
    /// folder.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// The proxy for web access, or null for none.
        /// </summary>
        public static WebProxy Proxy { get; set; }

        /// <summary>
        /// The database connection, or null when the program works with files alone.
        /// </summary>
        public static SqlConnectionStringBuilder SqlConnectionString { get; set; }

        /// <summary>
        /// Writes the settings to settings.xml.
        /// </summary>
        public static void SaveSettings()
        {
            NetworkCredential credentials = Proxy == null ? null : Proxy.Credentials as NetworkCredential;
            SqlConnectionStringBuilder database = SqlConnectionString ?? new SqlConnectionStringBuilder();
            XDocument document = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XComment("Automator Settings File"),
                new XElement("Settings",
                    new XElement("Proxy",
                        new XAttribute("Host", Proxy == null ? string.Empty : Proxy.Address.Host),
                        new XAttribute("Port", Proxy == null ? string.Empty : Proxy.Address.Port.ToString()),
                        new XAttribute("BypassOnLocal", Proxy != null && Proxy.BypassProxyOnLocal),
                        new XAttribute("Username", credentials == null ? string.Empty : credentials.UserName),
                        new XAttribute("Password", credentials == null ? string.Empty : credentials.Password)),
                    new XElement("Database",
                        new XAttribute("Server", database.DataSource),
                        new XAttribute("Catalog", database.InitialCatalog),
                        new XAttribute("IntegratedSecurity", database.IntegratedSecurity),
                        new XAttribute("Username", database.UserID),
                        new XAttribute("Password", database.Password))));
            File.WriteAllText(Path.Combine(Environment.xmlDir, "settings.xml"), Encryption.EncryptString(document.ToString()));
        }

        /// <summary>
        /// Takes the settings back from the text of settings.xml. A proxy with no host or a database
        /// with no server is none.
        /// </summary>
        public static void ReadSettings(string text)
        {
            XElement settings = XDocument.Parse(Encryption.DecryptString(text)).Root;
            XElement proxy = settings.Element("Proxy");
            Proxy = null;
            if (!string.IsNullOrEmpty((string)proxy.Attribute("Host")))
            {
                Proxy = new WebProxy((string)proxy.Attribute("Host"), (int)proxy.Attribute("Port"));
                Proxy.BypassProxyOnLocal = (bool)proxy.Attribute("BypassOnLocal");
                if (!string.IsNullOrEmpty((string)proxy.Attribute("Username")))
                {
                    Proxy.Credentials = new NetworkCredential((string)proxy.Attribute("Username"), (string)proxy.Attribute("Password"));
                }
            }

            XElement database = settings.Element("Database");
            SqlConnectionString = null;
            if (!string.IsNullOrEmpty((string)database.Attribute("Server")))
            {
                SqlConnectionString = new SqlConnectionStringBuilder
                {
                    ApplicationName = "Automator",
                    DataSource = (string)database.Attribute("Server"),
                    InitialCatalog = (string)database.Attribute("Catalog"),
                    IntegratedSecurity = (bool)database.Attribute("IntegratedSecurity"),
                    UserID = (string)database.Attribute("Username"),
                    Password = (string)database.Attribute("Password")
                };
            }
        }
    }
}
