/*
 * Holds the code-behind for the application and its dialogs: a handler for unhandled exceptions,
 * the save-target chooser, the save-changes prompt, the task picker and the start page, plus the
 * AvalonDock content types that tie a document tab to its workflow or solution. Each dialog is
 * filled before or during its Loaded event and hands its outcome back through a property or
 * DialogResult, which the opening window reads after ShowDialog returns. The task picker loads
 * tasks from the built-in assembly and from every add-in DLL. The start page keeps the news feed
 * in a cached XML file that is downloaded and re-read on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Xml;
using System.Xml.Linq;
using Automator.Classes;
using Automator.Windows;
using Automator.Runtime;
using Automator.Tasks.Core;
using AvalonDock;

namespace Automator {
    /// <summary>
    /// Interaction logic for app.xaml
    /// </summary>
    public partial class App : Application {

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e) {
            // Process unhandled exception
            e.Handled = true;
            ExceptionWindow window = new ExceptionWindow(e.Exception);
            // The main window can be the owner only once it has loaded, so errors raised during
            // startup show an unowned dialog.
            if (Application.Current.MainWindow.IsLoaded) {
                window.Owner = Application.Current.MainWindow;
            }
            window.ShowDialog();
        }
    }
}

namespace Automator.Windows {
    /// <summary>
    /// Interaction logic for SaveWindow.xaml
    /// </summary>
    public partial class SaveWindow : Window {
        private DocumentTypes _docType;
        private string _name;

        public SaveWindow(DocumentTypes docType, string entityName) {
            InitializeComponent();
            _docType = docType;
            _name = entityName;
            edtDatabaseName.Text = entityName;
            // The enum name fills the title, so DocumentTypes.Workflow gives "Save Workflow".
            this.Title = String.Format("Save {0}", _docType.ToString());
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e) {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            // Only Workflow and Solution set an extension and filter; any other document type
            // opens the dialog with its defaults.
            switch (_docType) {
                case DocumentTypes.Workflow:
                    dialog.DefaultExt = ".xml";
                    dialog.Filter = "Automator Workflow Files (*.xml)|*.xml";
                    break;
                case DocumentTypes.Solution:
                    dialog.DefaultExt = ".autosln";
                    dialog.Filter = "Automator Solution Files (*.autosln)|*.autosln";
                    break;
            }
            dialog.Title = String.Format("Save {0}", _docType.ToString());
            dialog.FileName = _name;
            dialog.OverwritePrompt = true;
            dialog.ValidateNames = true;
            var result = dialog.ShowDialog(this);
            if (result.Value) {
                // Choosing a file switches the target to the file system, so OK then validates the
                // path just picked rather than the database name.
                if (!rbFileSystem.IsChecked.Value) {
                    rbFileSystem.IsChecked = true;
                    RbFileSystem_Click(null, new RoutedEventArgs());
                }
                edtFileName.Text = dialog.FileName;
                // Without a database option the window acts as a plain file dialog: choosing a
                // file confirms at once, and cancelling closes with DialogResult false.
                if (!rbDatabase.IsEnabled) {
                    //Not available, just press the OK button
                    BtnOk_Click(null, new RoutedEventArgs());
                }
            } else {
                if (!rbDatabase.IsEnabled) {
                    //Not available, close the window
                    DialogResult = false;
                    Close();
                }
            }
        }

        private void RbFileSystem_Click(object sender, RoutedEventArgs e) {
            // Each text box is enabled only while its radio button is checked; Window_Loaded and
            // BtnSave_Click call this directly, because setting IsChecked in code raises no Click.
            edtFileName.IsEnabled = rbFileSystem.IsChecked.Value;
            edtDatabaseName.IsEnabled = rbDatabase.IsChecked.Value;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // A null connection string disables the database target; otherwise the database target
            // is preselected over the XAML default of file system.
            if (Settings.SqlConnectionString == null) {
                rbDatabase.IsEnabled = false;
            } else {
                rbDatabase.IsChecked = true;
            }
            RbFileSystem_Click(null, new RoutedEventArgs());
            // When only the file system is possible, the file dialog opens straight away so the
            // user never sees the chooser.
            if (!rbDatabase.IsEnabled) {
                BtnSave_Click(null, new RoutedEventArgs());
            }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e) {
            // OK does nothing unless the checked target has a non-empty name, so the window stays
            // open until the selected text box holds a value.
            if ((rbFileSystem.IsChecked.Value && !String.IsNullOrEmpty(edtFileName.Text)) ||
                rbDatabase.IsChecked.Value && !String.IsNullOrEmpty(edtDatabaseName.Text)) {
                DialogResult = true;
                Close();
            }
        }
    }
     
    /// <summary>
    /// Interaction logic for SaveChangesWindow.xaml
    /// </summary>
    public partial class SaveChangesWindow : Window {
        private ObservableCollection<string> changedDocs = new ObservableCollection<string>();
        /// <summary>
        /// Starts as Cancel, so closing the window from the title bar reports Cancel.
        /// </summary>
        private WindowShowResult result = WindowShowResult.Cancel;

        public SaveChangesWindow() {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // Every button sets DialogResult to true, so the caller has to read Result to tell
            // Yes, No and Cancel apart. The handlers are attached on Loaded, before any click can
            // reach them.
            btnYes.Click += (s, args) => {
                result = WindowShowResult.Yes;
                DialogResult = true;
                Close();
            };
            btnNo.Click += (s, args) => {
                result = WindowShowResult.No;
                DialogResult = true;
                Close();
            };
            btnCancel.Click += (s, args) => {
                result = WindowShowResult.Cancel;
                DialogResult = true;
                Close();
            };

            // The collection may be filled through AddChangedDocument before the window is shown;
            // binding the same instance here makes those names appear.
            lstChanged.ItemsSource = changedDocs;
        }

        public void AddChangedDocument(string value) {
            // Drops every asterisk, the dirty marker of a tab title, so "Workflow1*" is listed as
            // "Workflow1".
            changedDocs.Add(value.Replace("*", string.Empty));
        }

        public int ChangedCount {
            get {
                // Lets the caller check whether there is anything to ask about before showing the
                // window.
                return changedDocs.Count;
            }
        }

        public WindowShowResult Result {
            get {
                return result;
            }
        }
    }
}

namespace Automator.Windows {
    /// <summary>
    /// Interaction logic for LogVisualizer.xaml
    /// </summary>
    public partial class LogVisualizer : Window {
        public LogVisualizer() {
            InitializeComponent();
        }
    }
}

namespace Automator.Windows {
    /// <summary>
    /// Interaction logic for NewTaskWindow.xaml
    /// </summary>
    public partial class NewTaskWindow : Window {
        public Task ResultTask { get; private set; }

        public NewTaskWindow() {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // ResultTask stays null unless Add is pressed with a selection, so Cancel or closing
            // the window means no task was chosen.
            ResultTask = null;
            RefreshTaskList();
        }

        private void BtnAdd_Click(object sender, RoutedEventArgs e) {
            if (lstTasks.SelectedItem != null) {
                ResultTask = lstTasks.SelectedItem as Task;
                // Closes without setting DialogResult; the caller learns the outcome only from
                // ResultTask.
                Close();
            }
        }

        private void lstTasks_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (lstTasks.SelectedItem != null) {
                BtnAdd_Click(sender, new RoutedEventArgs());
            }
        }

        private void RefreshTaskList() {
            lstTasks.ItemsSource = GetTaskList();
            var dataView = System.Windows.Data.CollectionViewSource.GetDefaultView(lstTasks.ItemsSource);
            // Grouping by AssemblyFileName gives one header per source assembly, which the XAML
            // GroupStyle shows in bold.
            dataView.GroupDescriptions.Add(new PropertyGroupDescription("AssemblyFileName"));
        }

        /// <summary>
        /// Fills one collection passed by ref: first the built-in Automator.Tasks.dll from the
        /// application directory, then every DLL anywhere under the add-ins directory, searched
        /// recursively. The result is wrapped as read-only before it is bound to the list.
        /// </summary>
        private ReadOnlyTaskCollection GetTaskList() {
            var result = new TaskCollection();

            // Get internal tasks from main assembly
            string workingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            TaskManager.GetAllTasksFromAssembly(Path.Combine(workingDirectory, "Automator.Tasks.dll"), ref result);

            //Get external tasks as defined in external add-in assemblies
            if (Directory.Exists(Automator.Runtime.Environment.addinsDir)) {
                IEnumerable<string> files = Directory.EnumerateFiles(Automator.Runtime.Environment.addinsDir, "*.dll", SearchOption.AllDirectories);
                foreach (string file in files) {
                    TaskManager.GetAllTasksFromAssembly(file, ref result);
                }
            }

            //Make it read only
            return new ReadOnlyTaskCollection(result);
        }

        /// <summary>
        /// Matches a case-insensitive substring of the title, so the filter "cop" keeps "Copy
        /// File"; an empty filter keeps every item.
        /// </summary>
        private bool Filter(object value) {
            Task t = value as Task;
            if (value == null) return false;
            if (string.IsNullOrEmpty(edtFilter.Text)) return true;

            return t.Title.ToLower().Contains(edtFilter.Text.ToLower());
        }

        private void EdtFilter_TextChanged(object sender, TextChangedEventArgs e) {
            var dataView = System.Windows.Data.CollectionViewSource.GetDefaultView(lstTasks.ItemsSource);
            // Clearing and then assigning the predicate makes the view run Filter again on every
            // item with the current text.
            dataView.Filter = null;
            dataView.Filter = new Predicate<object>(Filter);
        }
    }
}

namespace Automator.StartPage {
    /// <summary>
    /// Interaction logic for StartPageContent.xaml
    /// </summary>
    public partial class StartPageContent : UserControl {
        private string xmlPath;

        /// <summary>
        /// These properties expose the start page links so the hosting window can attach its own
        /// click handlers.
        /// </summary>
        public Hyperlink NewSolutionLink {
            get {
                return lnkNewSolution;
            }
        }

        public Hyperlink NewWorkflowLink {
            get {
                return lnkNewWorkflow;
            }
        }

        public Hyperlink OpenSolutionLink {
            get {
                return lnkOpenSolution;
            }
        }

        public Hyperlink OpenWorkflowLink {
            get {
                return lnkOpenWorkflow;
            }
        }

        public Hyperlink SqlServerLink {
            get {
                return lnkSqlServer;
            }
        }

        public Hyperlink DocumentationLink {
            get {
                return lnkDocumentation;
            }
        }

        public StartPageContent() {
            InitializeComponent();
            // The feed is cached as feed.xml in the XML directory; the constructor shows whatever
            // copy is already there without downloading.
            xmlPath = Path.Combine(Automator.Runtime.Environment.xmlDir, "feed.xml");
            LoadRSS();
        }

        private void DownloadRSS() {
            try {
                using (WebClient client = new WebClient()) {
                    // Uses the proxy from Settings, and the downloaded feed overwrites the cached
                    // file.
                    client.Proxy = Settings.Proxy;
                    client.DownloadFile("http://news.example/feed/", xmlPath);
                }
            } catch (Exception ex) {
                // On any failure the cache is replaced with a one-item feed carrying the error
                // text, so the page shows the failure rather than the old news.
                XDocument xdoc = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                        new XElement("rss",
                            new XElement("channel",
                                new XElement("item",
                                    new XElement("title", "Could not refresh news"),
                                    new XElement("description", ex.Message)))));
                xdoc.Save(xmlPath);
            }
        }

        private void LoadRSS() {
            // Clearing DataContext first makes the list rebind even when the new provider holds
            // similar content.
            lstRss.DataContext = null; //Force the UI to reload the data

            XmlDataProvider dataProvider = new XmlDataProvider();
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver set, the loaded file cannot pull in external DTDs or entities.
            xmlDoc.XmlResolver = null;
            if (File.Exists(xmlPath)) {
                //Load internal document
                try {
                    xmlDoc.Load(xmlPath);
                } catch (XmlException ex) {
                    // A download that is no XML, such as an error page, shows as one item with the error.
                    xmlDoc.Load(new XElement("rss", new XElement("channel", new XElement("item",
                        new XElement("title", "Could not read news"), new XElement("description", ex.Message)))).CreateReader());
                }
            } else {
                //Create an empty document with welcome message
                XDocument xdoc = new XDocument(
                    new XDeclaration("1.0", "utf-8", "yes"),
                        new XElement("rss",
                            new XElement("channel",
                                new XElement("item",
                                    new XElement("title", "Click 'Refresh News'"),
                                    new XElement("description", "Click the button to download the latest information about Automator new releases and features.")))));
                xmlDoc.Load(xdoc.CreateReader());
            }

            dataProvider.Document = xmlDoc;
            // The provider exposes the channel element; the XAML binds its item children and their
            // title and description.
            dataProvider.XPath = "rss/channel";
            lstRss.DataContext = dataProvider;
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e) {
            // The download runs synchronously on the UI thread, so the window is unresponsive
            // until it finishes; disabling the button blocks a second click meanwhile.
            btnRefresh.IsEnabled = false;
            DownloadRSS();
            LoadRSS();
            btnRefresh.IsEnabled = true;
        }
    }
}

namespace Automator.Classes {
    /// <summary>
    /// Ties an AvalonDock document tab to the workflow it edits and to the tree that shows its
    /// tasks.
    /// </summary>
    public class WorkflowDocument : DocumentContent {
        public Automator.Runtime.Workflow WorkflowInstance { get; set; }
        public TreeView TasksTree { get; set; }
    }

    /// <summary>
    /// Derived from DockableContent rather than DocumentContent, so a solution docks as a panel
    /// instead of opening as a document tab.
    /// </summary>
    public class SolutionDocument : DockableContent {
        public Automator.Runtime.Solution SolutionInstance { get; set; }
        public TreeView WorkflowTree { get; set; }
    }

    public class StartPageDocument : DocumentContent { }
}
