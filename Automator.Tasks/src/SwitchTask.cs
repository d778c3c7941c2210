/*
 * Asks the user at run time to pick one of several labelled options and stores the chosen option's
 * result as the workflow context argument, where a following SwitchResultTask can compare it.
 * Options live in one attribute as "Text=Result;" pairs. Execute parses them into radio buttons
 * whose Tag holds the result. EditTask parses them into an editable grid and serializes the grid
 * back into the same format.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Text;
using System.Collections.ObjectModel;
using Automator.Tasks.Core;
using Automator.Tasks.Windows;

namespace Automator.Tasks
{
    public class SwitchTask : Automator.Tasks.Core.Task, ITaskExecutable
    {
        #region Task
        public void Execute(WorkflowExecutionContext context)
        {
            try
            {
                // Dialog box
                SwitchTaskExecuteWindow dialog = new SwitchTaskExecuteWindow();
                // Dialog header
                dialog.lblHeader.Text = context.DereferenceVariables(this.Attributes["Header"].Value);
                // Dialog options
                string[] options = context.DereferenceVariables(this.Attributes["Options"].Value).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                // For example, "Yes=1;No=2;" yields "Yes=1" and "No=2"; empty pieces from trailing
                // or doubled semicolons are already dropped.
                foreach (var item in options)
                {
                    string[] option = item.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                    // Entries lacking either a label or a result, such as "Maybe" or "=3", are
                    // skipped; in "a=b=c" only "a" and "b" are used.
                    if (option.Length > 1)
                    {
                        dialog.pnlContent.Children.Add(new RadioButton()
                        {
                            Margin = new Thickness(32d, 4d, 32d, 4d),
                            Content = option[0],
                            Tag = option[1],
                        });
                    }
                }

                // Show dialog in UIThread
                context.Argument = null;
                // The argument is cleared before this, so confirming without a selection leaves it
                // null instead of a value from an earlier step.
                dialog.footer.BtnOK.Click += (s, e) => { dialog.DialogResult = true; };
                if (dialog.ShowDialog() == true)
                {
                    // Only the first checked button is taken; radio buttons sharing one panel are
                    // grouped by default, so at most one is normally checked.
                    foreach (var item in dialog.pnlContent.Children)
                    {
                        if (item is RadioButton)
                        {
                            if ((item as RadioButton).IsChecked.Value == true)
                            {
                                // Assign argument and break loop
                                context.Argument = (item as RadioButton).Tag;
                                break;
                            }

                            continue;
                        }
                    }
                }
                else
                {
                    // Cancelling or closing the dialog counts as a failure, and the catch below
                    // rewraps it, like every other error here, as a TaskExecutionException.
                    throw new Exception("User didn't make a choice");
                }
            }
            catch (Exception ex)
            {
                throw new TaskExecutionException(ex.Message, ex);
            }

            return;
        }

        public SwitchTask()
        {
            Title = "Switch";
            Description = "Select an option";
            TaskImage = new BitmapImage(new Uri("/Automator.Tasks;component/Resources/switch.png", UriKind.Relative));
            // Attributes
            this.Attributes.Add(new TaskAttributeDefinition() { Key = "Header", Value = "Select an option" });
            this.Attributes.Add(new TaskAttributeDefinition() { Key = "Options", Value = string.Empty });
        }


        #region Test
        public override string CommandText
        {
            get
            {
                return this.Attributes["Header"].Value.ToString().Trim();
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
            SwitchTaskEditWindow dialog = new SwitchTaskEditWindow();
            dialog.Owner = Application.Current.MainWindow;
            dialog.Title = string.Format("Edit {0} Task", this.Title); 
            dialog.header.ContentPanel.DataContext = this;

            // Options and Results
            ObservableCollection<SwitchTaskOption> opts = new ObservableCollection<SwitchTaskOption>();
            // This placeholder option is shown only while no options are stored; it is cleared as
            // soon as any stored entry exists.
            opts.Add(new SwitchTaskOption() { Text = "Choose 1", Result = 1 }); 

            // In case of existing options we load this options only
            string[] options = this.Attributes["Options"].Value.ToString().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (options.Length > 0) opts.Clear();
            foreach (var item in options)
            {
                string[] opt = item.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                // Unlike Execute, an entry with a label but no result is kept here with a null
                // Result, so the user can complete it in the grid.
                if (opt.Length > 0)
                {
                    SwitchTaskOption option = new SwitchTaskOption();
                    option.Text = opt[0];
                    if (opt.Length > 1) option.Result = opt[1];
                    opts.Add(option);
                }
            }

            // Return back attributes
            dialog.edtHeader.Text = this.Attributes["Header"].Value.ToString();
            // The grid edits the opts collection itself, so its changes are what gets serialized
            // on OK.
            dialog.gridOptions.ItemsSource = opts;

            // Show dialog
            dialog.footer.BtnOK.Click += (s, e) => { dialog.DialogResult = true; };
            if (dialog.ShowDialog() == true)
            {
                // Header
                this.Attributes["Header"].Value = dialog.edtHeader.Text.Trim();

                // Options and results
                StringBuilder optionsBuilder = new StringBuilder();
                foreach (var option in opts)
                {
                    // For example, Text "No" with Result 2 gives "No=2;", the format Execute
                    // parses.
                    optionsBuilder.Append(string.Format("{0}={1};", option.Text, option.Result));
                }
                this.Attributes["Options"].Value = optionsBuilder.ToString();

                CommandText = string.Empty;
                return true;
            }

            return false;
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Switch option model class
    /// </summary>
    public class SwitchTaskOption
    {
        public string Text { get; set; }
        /// <summary>
        /// Holds the part after '='; it is a string once loaded from the attribute, and the integer
        /// 1 only in the placeholder.
        /// </summary>
        public object Result { get; set; }
    }
}
