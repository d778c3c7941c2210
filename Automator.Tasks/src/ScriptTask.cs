/*
 * Runs user-written source as a script inside a workflow and lets the user edit that source in a
 * dialog. The constructor creates the Header, Text and Language attributes, which hold the title,
 * the source and the language name. EditTask fills the dialog from these attributes and stores the
 * trimmed edits when OK is pressed. Execute passes Text and Language to DynamicCompiler, hands the
 * current context result to the script and stores the script's output back into the context.
 */
using System;
using System.Windows.Media.Imaging;
using Automator.Runtime;
using Automator.Runtime.Compiler;
using Automator.Tasks.Core;
using Automator.Tasks.Windows;
using ICSharpCode.AvalonEdit.Highlighting;

namespace Automator.Tasks
{
    #region class ScriptTask
    /// <summary>
    /// Task for executing code.
    /// </summary>
    public class ScriptTask : Task, ITaskExecutable
    {
        #region Properties

        #region ICommandable Members

        #region CommandText
        /// <summary>
        /// Command text
        /// </summary>
        public override string CommandText
        {
            get
            {
                // The task displays the trimmed Header as its command text, not the source code.
                return this.Attributes["Header"].Value.ToString().Trim();
            }
            set
            {
                base.CommandText = value;
            }
        }
        #endregion

        #endregion

        #endregion

        #region Public methods

        #region ITaskExecutable Members

        #region Execute(WorkflowExecutionContext context)
        /// <summary>
        /// Executes a task
        /// </summary>
        /// <param name="context">Workflow execution context.</param>
        public void Execute(WorkflowExecutionContext context)
        {
            try
            {
                // The compiler is built from the saved Language name and source Text with
                // SourceType.Script, and its Errors list is checked before anything runs.
                DynamicCompiler compiler = new DynamicCompiler(this.Attributes["Language"].Value.ToString(), this.Attributes["Text"].Value.ToString(), SourceType.Script);
                if (compiler.Errors.Count > 0)
                {
                    // Only the first error's text is reported; this exception is caught below and
                    // rethrown as TaskExecutionException.
                    throw new Exception(compiler.Errors[0].ToString());
                }
                // The existing context.Result is handed to the script, and whatever Execute
                // returns replaces it, so the script can transform the value that was there
                // before.
                context.Result = compiler.Execute(context.Result);
            }
            catch (Exception ex)
            {
                throw new TaskExecutionException(ex.Message, ex);
            }
        }
        #endregion

        #endregion

        #region EditTask()
        /// <summary>
        ///     Shows the task edit dialog.
        /// </summary>
        /// <returns>
        ///     true - Dialog result is OK
        /// </returns>
        public override bool EditTask()
        {
            // Base edit task call
            base.EditTask();

            // Initialize task edit dialog
            ScriptTaskEditWindow win = new ScriptTaskEditWindow();
            win.Owner = System.Windows.Application.Current.MainWindow;
            win.Title = string.Format("Edit {0} Task", this.Title);
            win.header.ContentPanel.DataContext = this;
            // Define source of source type
            win.cmbLanguage.ItemsSource = DynamicCompiler.SourceLanguages;

            // Set highlight pattern according with the source type
            win.cmbLanguage.SelectionChanged += (sender, e) =>
                {
                    // Maps the selected language name to an AvalonEdit highlighting definition;
                    // any name not listed here leaves the current highlighting unchanged.
                    switch (win.cmbLanguage.SelectedItem.ToString())
                    {
                        case "C#":                            
                            win.edtText.SyntaxHighlighting = HighlightingManager.Instance.GetDefinition("C#");
                            break;
                        case "VB.NET":
                            // The definition names differ from the display names: VB.NET uses
                            // "VBNET" and JScript uses "JavaScript".
                            win.edtText.SyntaxHighlighting = HighlightingManager.Instance.GetDefinition("VBNET");
                            break;
                        case "JScript":
                            win.edtText.SyntaxHighlighting = HighlightingManager.Instance.GetDefinition("JavaScript");
                            break;
                    }
                };

            // Load attribute values
            win.edtHeader.Text = this.Attributes["Header"].Value.ToString();
            win.edtText.Text = this.Attributes["Text"].Value.ToString();
            // The SelectionChanged handler is already attached at this point, so setting the saved
            // language here also applies its highlighting when the dialog opens.
            win.cmbLanguage.SelectedValue = this.Attributes["Language"].Value.ToString();

            win.footer.BtnOK.Click += (s, e) =>
                {
                    win.DialogResult = true;
                };
            // Show dialog
            bool? result = win.ShowDialog();

            // Changes
            if (result == true)
            {
                // Set new attribute values
                this.Attributes["Header"].Value = win.edtHeader.Text.Trim();
                this.Attributes["Text"].Value = win.edtText.Text.Trim();
                // The language is stored as the text of SelectedItem, which is the form Execute
                // later passes to DynamicCompiler.
                this.Attributes["Language"].Value = win.cmbLanguage.SelectedItem.ToString();

                this.CommandText = string.Empty;
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #endregion

        #region Constructor

        #region ScriptTask()
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ScriptTask(): base()
        {
            this.Title = "Script";
            this.Description = "Execute custom code";
            this.TaskImage = new BitmapImage(new Uri("/Automator.Tasks;component/Resources/script.png", UriKind.Relative));
            this.OutputObject = "Any";

            // Add required attributes
            this.Attributes.Add(new TaskAttributeDefinition() { Key = "Header", Value = string.Empty });
            this.Attributes.Add(new TaskAttributeDefinition() { Key= "Text", Value = string.Empty });
            // Language defaults to "C#", which matches the first case of the highlighting switch
            // in EditTask.
            this.Attributes.Add(new TaskAttributeDefinition() { Key = "Language", Value = "C#"});
        }
        #endregion

        #endregion
    }
    #endregion
}
