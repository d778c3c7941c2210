/*
 * Shows a modal WPF message box during a workflow run, using a caption and a message text stored
 * as task attributes. The constructor creates both attribute keys, and every later indexer lookup
 * depends on them. EditTask copies the two values into a dialog and writes the trimmed edits back
 * only when OK is pressed. Execute reads the values again at run time. The trimmed message text is
 * what CommandText returns.
 */
using System;
using Automator.Tasks;
using Automator.Tasks.Windows;
using Automator.Tasks.Core;
using System.Windows.Media.Imaging;

namespace Automator.Tasks
{
    /// <summary>
    ///     Task for showing an information window.
    /// </summary>
    public class InfoWindowTask : Task, ITaskExecutable
    {
        #region Public methods

        #region ITaskExecutable Members

        #region Execute(WorkflowExecutionContext context)
        /// <summary>
        /// Executes a task
        /// </summary>
        /// <param name="context">Workflow execution context</param>
        public void Execute(WorkflowExecutionContext context)
        {
            // Any failure, including one raised by DereferenceVariables, is rethrown as
            // TaskExecutionException with the same message and the original exception as its inner
            // exception.
            try
            {
                // Both attribute values pass through the context's DereferenceVariables before
                // display, and Show blocks this task until the user clicks OK.
                System.Windows.MessageBox.Show(
                        context.DereferenceVariables(this.Attributes["Text"].Value),
                        context.DereferenceVariables(this.Attributes["Caption"].Value),
                        System.Windows.MessageBoxButton.OK);
            }
            catch(Exception ex)
            {
                throw new TaskExecutionException(ex.Message, ex);
            }
        }
        #endregion

        #endregion

        #region Properties

        #region ICommandable Members
        #region CommandText
        /// <summary>
        /// Obtains or sets command text
        /// </summary>
        public override string CommandText
        {
            get
            {
                return this.Attributes["Text"].Value.ToString().Trim();
            }
            set
            {
               // The assigned value is ignored: the base always receives an empty string, while
               // the getter keeps reading the Text attribute.
               base.CommandText = string.Empty;
            }
        }
        #endregion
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
            InfoWindowTaskEditWindow win = new InfoWindowTaskEditWindow();
            win.Owner = System.Windows.Application.Current.MainWindow;
            win.Title = string.Format("Edit {0} Task", this.Title);
            win.header.ContentPanel.DataContext = this;

            // Load attribute values
            win.edtWTitle.Text = this.Attributes["Caption"].Value.ToString();
            win.edtText.Text = this.Attributes["Text"].Value.ToString();

            // Setting DialogResult on a window opened by ShowDialog closes it and makes ShowDialog
            // return true; closing it any other way yields false or null, and then no attribute is
            // changed.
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
                this.Attributes["Caption"].Value = win.edtWTitle.Text.Trim();
                // Values are trimmed before they are stored, so an entry such as "  Hi " is saved
                // as "Hi".
                this.Attributes["Text"].Value = win.edtText.Text.Trim();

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

        #region InfoWindowTask()
        /// <summary>
        /// Default constructor
        /// </summary>
        public InfoWindowTask() : base()
        {
            this.Title = "Info Window";
            this.Description = "Display a message";
            this.TaskImage = new BitmapImage(new Uri("/Automator.Tasks;component/Resources/infowindow.png", UriKind.Relative));

            #region Add required attributes
            // Both keys must exist before EditTask, Execute or CommandText run, because all of
            // them look the keys up by indexer.
            this.Attributes.Add(new TaskAttributeDefinition() { Key = "Caption", Value = string.Empty });
            this.Attributes.Add(new TaskAttributeDefinition() { Key = "Text", Value = string.Empty });
            #endregion
        }
        #endregion

        #region InfoWindowTask(string header, string message)
        /// <summary>
        /// Initialize new object with custom header and message
        /// </summary>
        /// <param name="header">Header</param>
        /// <param name="message">Message</param>
        public InfoWindowTask(string header, string message): this()
        {
            // The chained default constructor has already created both keys, so these assignments
            // only overwrite the empty defaults.
            this.Attributes["Caption"].Value = header;
            this.Attributes["Text"].Value = message;
        }
        #endregion

        #endregion
    }
}
