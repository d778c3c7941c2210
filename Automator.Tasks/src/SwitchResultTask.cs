/*
 * Checks that the value a preceding step left in the workflow context equals an expected value,
 * and fails with a TaskConditionException otherwise. The expected value is edited through a dialog
 * and is also shown as the command text.
 */
using Automator.Tasks.Core;
using Automator.Tasks.Windows;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Automator.Tasks
{
    public class SwitchResultTask : Task, ITaskExecutable
    {
        #region Task
        public void Execute(WorkflowExecutionContext context)
        {
            // A missing argument, such as when the Switch dialog was confirmed with nothing
            // selected, fails the condition without any comparison.
            if (context.Argument == null)
            {
                throw new TaskConditionException("Execution context argument is null");
            }

            // The comparison is ordinal and case-sensitive on the argument's string form. For
            // example, argument "2" matches EstimatedResult "2", but "Yes" does not match "yes".
            if (context.Argument.ToString().Equals(context.DereferenceVariables(this.Attributes["EstimatedResult"].Value)) == false)
            {
                throw new TaskConditionException(string.Format("{0} != {1}", context.Argument.ToString(), context.DereferenceVariables(this.Attributes["EstimatedResult"].Value)));
            }
        }

        public SwitchResultTask()
        {
            Title = "Switch Result";
            Description = "Compare parent result with specified value";
            TaskImage = new BitmapImage(new Uri("/Automator.Tasks;component/Resources/switchresult.png", UriKind.Relative));

            // Attributes
            Attributes.Add(new TaskAttributeDefinition() { Key = "EstimatedResult", Value = string.Empty });
        }

        #region Test
        public override string CommandText
        {
            get
            {
                return Attributes["EstimatedResult"].Value.ToString().Trim();
            }
            set
            {
                base.CommandText = value;
            }
        }

        public override bool EditTask()
        {
            base.EditTask();

            // Dialog box
            SwitchResultTaskEditWindow dialog = new SwitchResultTaskEditWindow();
            dialog.Owner = Application.Current.MainWindow;
            dialog.Title = string.Format("Edit {0} Task", this.Title);
            dialog.header.ContentPanel.DataContext = this;

            dialog.edtEstimatedResult.Text = this.Attributes["EstimatedResult"].Value.ToString();

            dialog.footer.BtnOK.Click += (s, e) => { dialog.DialogResult = true; };
            if (dialog.ShowDialog() == true)
            {
                // Trimmed before storing, so leading or trailing spaces typed in the dialog never
                // take part in the comparison.
                Attributes["EstimatedResult"].Value = dialog.edtEstimatedResult.Text.Trim();
                CommandText = string.Empty;
                return true;
            }

            return false;
        }
        #endregion
        #endregion
    }
}
