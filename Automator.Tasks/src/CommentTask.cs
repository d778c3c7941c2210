using System;
using Automator.Tasks;
using Automator.Tasks.Core;
using Automator.Tasks.Windows;
using System.Windows.Media.Imaging;

namespace Automator.Tasks
{
    #region class CommentTask
    /// <summary>
    ///     Allows text comments and notes in workflow.
    /// </summary>
    public class CommentTask : Task
    {
        #region Public methods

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
                return this.Attributes["Text"].Value.ToString().Trim();
            }
            set
            {
                base.CommandText = value;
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
            CommentTaskEditWindow win = new CommentTaskEditWindow();
            win.Owner = System.Windows.Application.Current.MainWindow;
            win.Title = string.Format("Edit {0} Task", this.Title);
            win.header.ContentPanel.DataContext = this;

            // Load attribute values
            win.edtText.Text = this.Attributes["Text"].Value.ToString();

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

        #region CommentTask()
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CommentTask() : base()
        {
            this.Title = "Comment";
            this.Description = "Text information";
            this.TaskImage = new BitmapImage(new Uri("/Automator.Tasks;component/Resources/comment.png", UriKind.Relative));
            this.IsActive = false;
            this.IsEnabled = false;
            this.CanHaveDependencies = false;

            // Add required attributes
            this.Attributes.Add(new TaskAttributeDefinition() { Key = "Text", Value = string.Empty });
        }
        #endregion

        #region CommentTask(string comment)
        /// <summary>
        /// Initialize new object with custom comment text.
        /// </summary>
        /// <param name="comment">Comment's text</param>
        public CommentTask(string comment) : this()
        {
            this.Attributes["Text"].Value = comment;
        }
        #endregion

        #endregion
    }
    #endregion
}
