/*
 * Lets the user pick one executable through a file dialog and puts its full path into the
 * edtExeFile box; the rest of the window comes from its XAML.
 */
using Automator.Tasks;
using Microsoft.Win32;
using System.Windows;
using Automator.Tasks.Core;
using Automator.Tasks.Core.UI;
using System.Windows.Controls;

namespace Automator.Tasks.Windows
{
    /// <summary>
    /// Interaction logic for CallTaskEditWindow.xaml
    /// </summary>
    public partial class CallTaskEditWindow : Window
    {
        #region Constructor

        #region CallTaskEditWindow()
        /// <summary>
        /// Default constructor
        /// </summary>
        public CallTaskEditWindow(): base()
        {
            this.InitializeComponent();
        }
        #endregion

        #endregion

        #region Private methods

        #region BtnOpen_Click(object sender, RoutedEventArgs e)
        private void BtnOpen_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.CheckPathExists = true;
            dlg.DefaultExt = ".exe";
            dlg.DereferenceLinks = true;
            // Only .exe files are offered, and DereferenceLinks makes a chosen shortcut give the
            // path of its target.
            dlg.Filter = "Executable Files (*.exe)|*.exe";
            dlg.Multiselect = false;
            dlg.Title = "Choose File";
            dlg.ValidateNames = true;

            // The box changes only when the dialog returns true, so cancelling keeps the path
            // already typed.
            if (dlg.ShowDialog(this).Value == true)
            {
                this.edtExeFile.Text = dlg.FileName;
            }
        }
        #endregion

        #endregion
    }
}
