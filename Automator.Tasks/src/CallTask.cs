/*
 * Runs a configured executable as a separate process, optionally waiting for it to exit, and lets
 * the user edit its path, arguments and wait flag in a dialog. Execute hands the task and workflow
 * context to a new thread running ExecuteProcess, blocks until that thread ends, and then rethrows
 * any captured failure as a TaskExecutionException. EditTask writes the dialog input into the same
 * attributes that ExecuteProcess and CommandText read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using Automator.Tasks.Core;
using Automator.Tasks.Windows;

namespace Automator.Tasks
{
    public class CallTask : Task, ITaskExecutable
    {
        /// <summary>
        /// Static, so launches from every CallTask instance run one at a time; with Wait set, the
        /// lock is held until the child process exits, and other launches queue behind it.
        /// </summary>
        private static object locker = new object();
        /// <summary>
        /// Written by the worker thread and read by Execute after Join, which makes the write
        /// visible; null means the last run succeeded.
        /// </summary>
        private Exception ThreadException;

        public void Execute(WorkflowExecutionContext context)
        {
            Thread executeThread = new Thread(ExecuteProcess);
            executeThread.Start(new TaskThreadingContext(this, context));
            // Execute returns only after the process has started and, if Wait is true, has exited.
            executeThread.Join();

            if (ThreadException != null)
            {
                throw new TaskExecutionException(ThreadException.Message, ThreadException);
            }
        }
        
        public CallTask()
        {
            Title = "Call";
            Description = "Run executable file";
            TaskImage = new BitmapImage(new Uri("/Automator.Tasks;component/Resources/executable.png", UriKind.Relative));
            // Attributes
            this.Attributes.Add(new TaskAttributeDefinition() { Key = "ExeName", Value = string.Empty });
            this.Attributes.Add(new TaskAttributeDefinition() { Key = "Arguments", Value = string.Empty });
            this.Attributes.Add(new TaskAttributeDefinition() { Key = "Wait", Value = true });
        }

        
        #region Test
        /// <summary>
        /// Derived from the attributes on every read. For example, ExeName "app.exe" with empty
        /// Arguments gives "app.exe ", which the outer Trim turns into "app.exe". The getter never
        /// reads what the setter stores.
        /// </summary>
        public override string CommandText
        {
            get
            {
                return string.Format("{0} {1}", this.Attributes["ExeName"].Value.ToString().Trim(), this.Attributes["Arguments"].Value.ToString().Trim()).Trim();
            }
            set
            {
                base.CommandText = value;
            }
        }

        private void ExecuteProcess(object arg)
        {
            lock (locker)
            {
                try
                {
                    CallTask task = (arg as TaskThreadingContext).Task as CallTask;
                    WorkflowExecutionContext context = (arg as TaskThreadingContext).ExecutionContext;
                    // Configuring proces and necesarry parameters
                    using (Process callProcess = new Process())
                    {
                        callProcess.EnableRaisingEvents = true;
                        callProcess.StartInfo.Arguments = context.DereferenceVariables(task.Attributes["Arguments"].Value);
                        callProcess.StartInfo.CreateNoWindow = false;
                        callProcess.StartInfo.FileName = context.DereferenceVariables(task.Attributes["ExeName"].Value);
                        callProcess.StartInfo.UseShellExecute = true;
                        callProcess.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                        // The working directory is the folder of the resolved executable path.
                        callProcess.StartInfo.WorkingDirectory = Path.GetDirectoryName(callProcess.StartInfo.FileName);
                        // Start process
                        callProcess.Start();
                        // waiting for process if it must be waited for 
                        if (Convert.ToBoolean(task.Attributes["Wait"].Value))
                        {
                            callProcess.WaitForExit();
                        }
                    }

                    // Cleared on success, so a failure from an earlier run on this instance is not
                    // rethrown.
                    ThreadException = null;
                }
                catch (Exception ex)
                {
                    // Any failure, such as Start rejecting a missing file, is stored rather than
                    // thrown, because an exception on this worker thread would not reach Execute.
                    ThreadException = ex;
                }
            }
        }

        public override bool EditTask()
        {
            base.EditTask();

            // Dialog box
            CallTaskEditWindow dialog = new CallTaskEditWindow();
            dialog.Owner = Application.Current.MainWindow;
            dialog.Title = string.Format("Edit {0} Task", this.Title);
            dialog.header.ContentPanel.DataContext = this;

            dialog.edtExeFile.Text = this.Attributes["ExeName"].Value.ToString();
            dialog.edtArguments.Text = this.Attributes["Arguments"].Value.ToString();
            dialog.chkWait.IsChecked = Convert.ToBoolean(this.Attributes["Wait"].Value);

            dialog.footer.BtnOK.Click += (s, e) => { dialog.DialogResult = true; };
            // OK sets DialogResult to true, which closes the dialog; closing it any other way
            // leaves the attributes unchanged and returns false.
            if (dialog.ShowDialog() == true)
            {
                // Start process on Execute method
                Attributes["ExeName"].Value = dialog.edtExeFile.Text.Trim();
                Attributes["Arguments"].Value = dialog.edtArguments.Text.Trim();
                Attributes["Wait"].Value = dialog.chkWait.IsChecked;

                CommandText = string.Empty;
                return true;
            }

            return false;
        }
        #endregion
    }
}
