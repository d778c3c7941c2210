using System;
using Automator.Tasks;
using Automator.Tasks.Core;
using Automator.Tasks.Windows;
using System.Windows.Media.Imaging;

namespace Automator.Tasks
{
    #region class GroupTask
    /// <summary>
    ///     Allows to group of logically connected tasks.
    /// </summary>
    public class GroupTask : Task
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
                return this.Attributes["GroupDetails"].Value.ToString().Trim();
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
            GroupTaskEditWindow win = new GroupTaskEditWindow();
            win.Owner = System.Windows.Application.Current.MainWindow;
            win.header.ContentPanel.DataContext = this;
            win.pnlContent.DataContext = this;

            win.footer.BtnOK.Click += (s, e) =>
                {
                    win.DialogResult = true;
                };

            // Load attribute values
            win.edtGroupDetails.Text = this.Attributes["GroupDetails"].Value.ToString();

            // Show dialog
            bool? result = win.ShowDialog();

            // Changes
            if (result == true)
            {
                // Set new attribute values
                this.Attributes["GroupDetails"].Value = win.edtGroupDetails.Text.Trim();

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

        #region GroupTask()
        /// <summary>
        /// Default constructor.
        /// </summary>
        public GroupTask() : base()
        {
            this.Title = "Group";
            this.Description = "Tasks logical group";
            this.TaskImage = new BitmapImage(new Uri("/Automator.Tasks;component/Resources/group.png", UriKind.Relative));

            // Add required attributes
            this.Attributes.Add(new TaskAttributeDefinition() { Key = "GroupDetails", Value = string.Empty });
        }
        #endregion

        #region GroupTask(string title, string details = "")
        /// <summary>
        /// Initialize new object with title and details
        /// </summary>
        /// <param name="title">Group's title</param>
        /// <param name="details">Group's details</param>
        public GroupTask(string title, string details = ""): this()
        {
            this.Title = title;
            if(!string.IsNullOrEmpty(details))
            {
                this.Attributes["GroupDetails"].Value = details;
            }
        }
        #endregion

        #endregion
    }
    #endregion
}
