/*
 * Downloads a web file to a local path as a workflow task. EditTask shows the UrlName and
 * LocalName attributes in an edit dialog and writes the trimmed values back only when OK was
 * pressed. Execute runs DownloadFile on a separate STA thread and blocks until it ends.
 * DownloadFile resolves variables in both attributes, shows a progress window while downloading
 * and stores any exception in ThreadException. Execute then rethrows that exception on the
 * caller's thread, wrapped in TaskExecutionException.
 */
using System;
using System.IO;
using System.Net;

using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using Automator.Tasks.Core;
using Automator.Tasks.Windows;

namespace Automator.Tasks
{
  public class FileDownloadTask : Task, ITaskExecutable
  {
    public FileDownloadTask() : base()
    {
      this.Title = "File Download";
      this.Description = "Download file from the web";
      this.TaskImage = new BitmapImage(new System.Uri("/Automator.Tasks.Net;component/Resources/download.png", System.UriKind.Relative));

      this.Attributes.Add(new TaskAttributeDefinition { Key = "UrlName", Value = string.Empty });
      this.Attributes.Add(new TaskAttributeDefinition { Key = "LocalName", Value = string.Empty });
    }

    public override string CommandText
    {
      get
      {
        // The getter ignores the base value and returns the trimmed UrlName, so the task's command
        // text follows the URL attribute.
        return this.Attributes["UrlName"].Value.ToString().Trim();
      }
      set
      {
        base.CommandText = value;
      }
    }

    public override bool EditTask()
    {
      base.EditTask();

      var window = new FileDownloadTaskEditWindow();

      window.Owner = Application.Current.MainWindow;
      window.Title = string.Format("Edit {0} Task", this.Title);
      window.header.ContentPanel.DataContext = this;

      window.edtWebFile.Text = this.Attributes["UrlName"].Value.ToString();
      window.edtLocalFile.Text = this.Attributes["LocalName"].Value.ToString();

      window.footer.BtnOK.Click += (s, e) => { window.DialogResult = true; };

      var result = window.ShowDialog();
      if (result == true)
      {
        this.Attributes["UrlName"].Value = window.edtWebFile.Text.Trim();
        this.Attributes["LocalName"].Value = window.edtLocalFile.Text.Trim();

        // Only the base setter receives this empty string; the getter above keeps returning the
        // URL.
        this.CommandText = string.Empty;

        return true;
      }

      return false;
    }

    private Exception ThreadException = null;
    public void Execute(WorkflowExecutionContext context)
    {
      System.Threading.Thread thread = new System.Threading.Thread(DownloadFile);
      // STA is needed because this worker thread creates and shows a WPF window, and WPF requires
      // STA threads for UI objects.
      thread.SetApartmentState(System.Threading.ApartmentState.STA);
      thread.Start(new TaskThreadingContext(this, context));
      // Join makes Execute synchronous, so ThreadException is read only after the worker has
      // finished writing it.
      thread.Join();
      if (ThreadException != null)
      {
        throw new TaskExecutionException(ThreadException.Message, ThreadException);
      }
    }

    /// <summary>
    /// The lock object is static, so downloads from every FileDownloadTask instance run one at a
    /// time.
    /// </summary>
    static object locker = new object();

    private void DownloadFile(object arg)
    {
      lock (locker)
      {
        try
        {
          FileDownloadTask task = (FileDownloadTask)(arg as TaskThreadingContext).Task;
          WorkflowExecutionContext context = ((TaskThreadingContext)arg).ExecutionContext;

          using (WebClient client = new WebClient())
          {
            client.Proxy = Automator.Runtime.Settings.Proxy;

            FileDownloadTaskExecuteWindow win = new FileDownloadTaskExecuteWindow();
            string urlFile = context.DereferenceVariables(task.Attributes["UrlName"].Value);
            string localFile = context.DereferenceVariables(task.Attributes["LocalName"].Value);
            // Only the last path segment is shown; for a URL ending in "dir/a.zip" the label reads
            // "Downloading a.zip ...".
            win.lblFileName.Text = string.Format("Downloading {0} ...", Path.GetFileName(urlFile));
            win.Show();

            try
            {
              client.DownloadFile(new System.Uri(urlFile), localFile);
            }
            finally
            {
              // The flag must be set before Close, because the window's Closing handler cancels
              // the close otherwise; the finally block closes the window even when the download
              // throws.
              win.allowClosing = true;
              win.Close();
            }

            // This clears any error left by an earlier run on this instance, so a successful run
            // reports no failure.
            ThreadException = null;
          }
        }
        catch (Exception ex)
        {
          // The exception is stored rather than rethrown because an exception escaping a thread's
          // entry method would end the process; Execute rethrows it on the calling thread.
          ThreadException = ex;
        }
      }
    }
  }
}
