/*
 * Code-behind for the script edit dialog, whose compile button compiles the source currently in
 * the editor and lists the resulting errors, or a single placeholder row when there are none.
 */
using Automator.Tasks;
using System.Windows;
using Automator.Tasks.Core;
using Automator.Runtime.Compiler;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Highlighting;
using Automator.Runtime;

namespace Automator.Tasks.Windows
{
    /// <summary>
    /// Interaction logic for ScriptTaskEditWindow.xaml
    /// </summary>
    public partial class ScriptTaskEditWindow : Window
    {
        #region Private members
        /// <summary>
        /// Holds the one DummyError added in the constructor, which the error list shows after a
        /// compile that reports no errors.
        /// </summary>
        private ObservableCollection<DummyError> dummy = new ObservableCollection<DummyError>();
        #endregion

        #region Constructor

        #region ScriptTaskEditWindow()
        /// <summary>
        /// Default constructor
        /// </summary>
        public ScriptTaskEditWindow(): base()
        {
            this.InitializeComponent();
            this.dummy.Add(new DummyError());
        }
        #endregion

        #endregion

        #region Private methods

        #region BtnCompile_Click(object sender, RoutedEventArgs e)

        private void BtnCompile_Click(object sender, RoutedEventArgs e)
        {
            // Uses the language and text currently in the dialog rather than the saved attributes,
            // so unsaved edits are checked as well.
            DynamicCompiler compiler = new DynamicCompiler(this.cmbLanguage.SelectedValue.ToString(), this.edtText.Text, SourceType.Script);
            if (compiler.Errors.Count > 0)
            {
                this.lstErrors.ItemsSource = compiler.Errors;
                return;
            }

            // Replaces any earlier error list with the placeholder entry, so old errors do not
            // stay visible after a clean compile.
            this.lstErrors.ItemsSource = this.dummy;
        }

        #endregion

        #endregion
    }

    #region class DummyError
    /// <summary>
    /// Placeholder row whose only member, ErrorText, always returns the same fixed message.
    /// </summary>
    class DummyError
    {
        public string ErrorText
        {
            get
            {
                return "No error messages";
            }
        }
    }
    #endregion
}
