/*
 * Shows a news list on a start page, fed from an RSS file cached on disk, and exposes six
 * hyperlinks from the markup so a host can attach handlers. The constructor shows whatever copy is
 * already cached. The refresh button downloads a new copy through the configured proxy, then
 * reloads the list. A failed download or an unparsable file becomes a one-item feed that carries
 * the error message, so the list still has content to show.
 */
namespace Automator.StartPage
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using Automator.Globals;
    using Automator.Runtime;

    public partial class StartPageContent : UserControl
    {
        /// <summary>
        /// Full path of the cached feed, set once in the constructor; DownloadRSS writes this file
        /// and LoadRSS reads it.
        /// </summary>
        private string xmlPath;

        /// <summary>
        /// Each of these properties returns a link declared in the markup, so the hosting window
        /// can wire its Click handler.
        /// </summary>
        public Hyperlink NewSolutionLink
        {
            get { return lnkNewSolution; }
        }

        public Hyperlink NewWorkflowLink
        {
            get { return lnkNewWorkflow; }
        }

        public Hyperlink OpenSolutionLink
        {
            get { return lnkOpenSolution; }
        }

        public Hyperlink OpenWorkflowLink
        {
            get { return lnkOpenWorkflow; }
        }

        public Hyperlink SqlServerLink
        {
            get { return lnkSqlServer; }
        }

        public Hyperlink DocumentationLink
        {
            get { return lnkDocumentation; }
        }

        public StartPageContent()
        {
            InitializeComponent();
            // The path must be set before LoadRSS runs, because LoadRSS reads it.
            xmlPath = Path.Combine(Automator.Runtime.Environment.xmlDir, "feed.xml");
            LoadRSS();
        }

        private void DownloadRSS()
        {
            try
            {
                using (System.Net.WebClient wc = new System.Net.WebClient())
                {
                    wc.Proxy = Settings.Proxy;
                    wc.DownloadFile("http://news-feed.example/feed/", xmlPath);
                }
            }
            catch (Exception ex)
            {
                // Any failure overwrites the cache with a one-item feed holding the error message,
                // so the next LoadRSS shows the error and not the older news.
                XDocument doc = new XDocument(
                     new XDeclaration("1.0", "utf-8", "yes"),
                     new XElement("rss",
                            new XElement("channel",
                                            new XElement("item",
                                                new XElement("title", "Could not refresh news"),
                                                new XElement("description", ex.Message)))));

                doc.Save(xmlPath);
            }
        }

        private void LoadRSS()
        {
            lstRss.DataContext = null;

            XmlDataProvider provider = new XmlDataProvider();
            XmlDocument doc = new XmlDocument();
            // With a null resolver, external DTDs or entities referenced by the downloaded file
            // are not fetched.
            doc.XmlResolver = null;

            if (File.Exists(xmlPath))
            {
                try
                {
                    doc.Load(xmlPath);
                }
                catch (XmlException ex)
                {
                    // a download that is no XML, such as an error page, shows as one item with the error
                    doc.Load(new XElement("rss", new XElement("channel", new XElement("item",
                        new XElement("title", "Could not read news"), new XElement("description", ex.Message)))).CreateReader());
                }
            }
            else
            {
                // With no cached file, as on a first run, a placeholder item tells the user to
                // refresh.
                XDocument xd = new XDocument(
                            new XDeclaration("1.0", "utf-8", "yes"),
                            new XElement("rss",
                                new XElement("channel",
                                    new XElement("item",
                                        new XElement("title", "Click 'Refresh News'"),
                                        new XElement("description", "Click the button to download the latest information about Automator new releases and features."))))
                            );


                doc.Load(xd.CreateReader());
            }

            provider.Document = doc;
            // Bindings in the list resolve relative to the channel element.
            provider.XPath = "rss/channel";

            lstRss.DataContext = provider;
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // The button stays disabled while the download and the reload run synchronously. The
            // download must come first, since LoadRSS only reads the file that DownloadRSS writes.
            btnRefresh.IsEnabled = false;
            DownloadRSS();
            LoadRSS();
            btnRefresh.IsEnabled = true;
        }
    }
}
