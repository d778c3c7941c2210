/*
 * Lets the user pick a document of the given type, either from the file system through a file
 * dialog or from a database list loaded in the background. On load, if a SQL connection string is
 * set, a BackgroundWorker fills gridEntities with a DataView. Otherwise the database option is
 * disabled and the file dialog opens at once, and its outcome closes the window. A one-second
 * DispatcherTimer, started on each filter edit, applies a name-prefix filter to that view. OK
 * closes with a true DialogResult only when the active source has a usable selection, and
 * _resultType, set by the worker, tells whether grid rows are real query results.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using Automator.Classes;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Threading;
using Automator.Runtime;
using Automator.Runtime.Classes;
using Microsoft.Windows.Controls;

namespace Automator.Windows
{
    /// <summary>
    /// Interaction logic for OpenWindow.xaml
    /// </summary>
    public partial class OpenWindow : Window
    {
        /// <summary>
        /// Outcome of the last database load. Only OK lets a selected grid row be accepted, because
        /// on Empty or Error the grid shows the views from GetEmptyView or GetErrorView instead of
        /// the query result.
        /// </summary>
        enum SqlSelectResultType
        {
            OK,
            Empty,
            Error
        }

        BackgroundWorker _worker = new BackgroundWorker();
        DispatcherTimer _timer = new DispatcherTimer();

        DocumentTypes _docType;
        /// <summary>
        /// Written on the worker thread in _worker_DoWork and read on the UI thread in BtnOk_Click.
        /// </summary>
        SqlSelectResultType _resultType;

        public OpenWindow(DocumentTypes docType)
        {
            this.InitializeComponent();
            _docType = docType;
            this.Title = string.Format("Open {0}", _docType);

            _worker.WorkerReportsProgress = false;
            _worker.WorkerSupportsCancellation = false;
            _worker.DoWork += new DoWorkEventHandler(_worker_DoWork);
            // Runs on the UI thread after DoWork, so it can set the grid source directly.
            _worker.RunWorkerCompleted += delegate(object sender, RunWorkerCompletedEventArgs e)
            {
                gridEntities.ItemsSource = (e.Result as DataView);
            };

            _timer.Interval = new TimeSpan(0, 0, 1);
            // The timer stops itself on its first tick, so the filter is applied once, one second
            // after the last start. Typing ab'c gives the filter Name like 'ab''c%'.
            _timer.Tick += delegate
            {
                _timer.Stop();
                if (gridEntities.ItemsSource != null)
                {
                    DataView view = gridEntities.ItemsSource as DataView;
                    view.RowFilter = string.IsNullOrEmpty(edtFilter.Text) ? string.Empty : string.Format("Name like '{0}%'", EscapeLikeValue(edtFilter.Text));
                }
            };
        }

        /// <summary>
        /// Makes user text literal inside a RowFilter LIKE pattern. Bracket and wildcard characters
        /// are wrapped in brackets, and a single quote is doubled so it stays inside the quoted
        /// literal. For example, a*b' becomes a[*]b''.
        /// </summary>
        static string EscapeLikeValue(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (c == '[' || c == ']' || c == '*' || c == '%')
                    sb.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        private void BtnOpen_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            // Other document types keep the dialog's default extension and filter.
            switch (_docType)
            {
                case DocumentTypes.Workflow:
                    dlg.DefaultExt = ".xml";
                    dlg.Filter = "Automator Workflow Files (*.xml)|*.xml";
                    break;
                case DocumentTypes.Solution:
                    dlg.DefaultExt = ".autosln";
                    dlg.Filter = "Automator Solution Files (*.autosln)|*.autosln";
                    break;
            }

            dlg.Title = string.Format("Open {0}", _docType);
            dlg.CheckPathExists = true;
            dlg.DereferenceLinks = true;
            dlg.Multiselect = false;
            dlg.ValidateNames = true;

            var result = dlg.ShowDialog(this);
            // ShowDialog returns a nullable bool, and its Value is read here.
            if (result.Value)
            {
                if (!rbFileSystem.IsChecked.Value)
                {
                    rbFileSystem.IsChecked = true;
                    // Setting IsChecked from code does not raise Click, so the handler is called
                    // directly to update which controls are enabled.
                    RbFileSystem_Click(null, new RoutedEventArgs());
                }
                edtFileName.Text = dlg.FileName;
                // With the database option disabled, the window acts as a plain file picker, so a
                // chosen file is accepted at once and a cancel closes with false.
                if (!rbDatabase.IsEnabled)
                    BtnOk_Click(null, new RoutedEventArgs());
            }
            else
            {
                if (!rbDatabase.IsEnabled)
                {
                    this.DialogResult = false;
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Enables the file name box only in file-system mode, and enables the grid and filter only
        /// in database mode.
        /// </summary>
        private void RbFileSystem_Click(object sender, RoutedEventArgs e)
        {
            edtFileName.IsEnabled = rbFileSystem.IsChecked.Value;
            gridEntities.IsEnabled = rbDatabase.IsChecked.Value;
            edtFilter.IsEnabled = rbDatabase.IsChecked.Value;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (Settings.SqlConnectionString == null)
                rbDatabase.IsEnabled = false;
            else
            {
                rbDatabase.IsChecked = true;
                // The document type is passed as the worker argument and becomes the string given
                // to DataAccess.Select.
                _worker.RunWorkerAsync(_docType);
            }
            RbFileSystem_Click(null, new RoutedEventArgs());
            // Without a database, the file dialog opens straight away.
            if (!rbDatabase.IsEnabled)
                BtnOpen_Click(null, new RoutedEventArgs());
        }

        /// <summary>
        /// Runs off the UI thread and touches no controls. A non-empty result is kept, and an empty
        /// result or an exception is replaced by a placeholder view.
        /// </summary>
        void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                e.Result = DataAccess.Select(e.Argument.ToString());
                if ((e.Result as DataView).Count > 0)
                    _resultType = SqlSelectResultType.OK;
                else
                {
                    e.Result = DataAccess.GetEmptyView();
                    _resultType = SqlSelectResultType.Empty;
                }
            }
            catch (Exception err)
            {
                e.Result = DataAccess.GetErrorView(err.Message);
                _resultType = SqlSelectResultType.Error;
            }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // The file-system branch needs only a non-empty path. The database branch also
            // requires that the last load succeeded.
            if ((rbFileSystem.IsChecked.Value == true && !string.IsNullOrEmpty(edtFileName.Text)) ||
                (rbDatabase.IsChecked.Value == true && gridEntities.SelectedItem != null && _resultType == SqlSelectResultType.OK))
            {
                this.DialogResult = true;
                this.Close();
            }
        }

        private void GridEntities_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click with the left button acts like OK.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                BtnOk_Click(null, new RoutedEventArgs());
            }
        }

        private void EdtFilter_TextChanged(object sender, TextChangedEventArgs e)
        {
            _timer.Start();
        }

        private void BtnDeleteDocument_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxResult messageBoxResult = Microsoft.Windows.Controls.MessageBox.Show(this, "Delete this document from database? This operation cannot be reverted!", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (messageBoxResult == MessageBoxResult.Yes)
            {
                // The clicked button's Tag carries the document id as a Guid string.
                Guid id = Guid.Parse((sender as System.Windows.Controls.Button).Tag.ToString());
                try
                {
                    DataAccess.Delete(id);
                    // The list is reloaded so the deleted row disappears.
                    _worker.RunWorkerAsync(_docType);
                }
                catch (Exception ex)
                {
                    Microsoft.Windows.Controls.MessageBox.Show(this, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
