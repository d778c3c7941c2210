/*
 * Sends an HTML mail over SMTP as a workflow task, built from six string attributes: sender,
 * recipient, subject, body, host and port. EditTask copies these attributes into an edit dialog
 * and stores the trimmed values only when OK was pressed. Execute runs SendAMail on a worker
 * thread and waits for it. Any failure is caught into ThreadException and rethrown by Execute as a
 * TaskExecutionException.
 */
using System;
using System.Net.Mail;
using System.Text;

using System.Windows;
using System.Windows.Media.Imaging;
using Automator.Tasks.Core;
using Automator.Tasks.Windows;

namespace Automator.Tasks
{
  public class SendMailTask : Task, ITaskExecutable
  {
    public SendMailTask()
      : base()
    {
      this.Title = "Send Mail";
      this.Description = "Send mail message";
      this.TaskImage = new BitmapImage(new System.Uri("/Automator.Tasks.Net;component/Resources/email.png", System.UriKind.Relative));

      this.Attributes.Add(new TaskAttributeDefinition { Key = "AddressFrom", Value = string.Empty });
      this.Attributes.Add(new TaskAttributeDefinition { Key = "AddressTo", Value = string.Empty });
      this.Attributes.Add(new TaskAttributeDefinition { Key = "Subject", Value = string.Empty });
      this.Attributes.Add(new TaskAttributeDefinition { Key = "Body", Value = string.Empty });
      this.Attributes.Add(new TaskAttributeDefinition { Key = "Host", Value = string.Empty });
      this.Attributes.Add(new TaskAttributeDefinition { Key = "Port", Value = string.Empty });
    }


    public override string CommandText
    {
      get
      {
        // The command text shown for this task is its trimmed Subject attribute, not the base
        // value.
        return this.Attributes["Subject"].Value.ToString().Trim();
      }
      set
      {
        base.CommandText = value;
      }
    }

    public override bool EditTask()
    {
      base.EditTask();

      var window = new SendMailTaskEditWindow();

      window.Owner = Application.Current.MainWindow;
      window.Title = string.Format("Edit {0} Task", this.Title);
      window.header.ContentPanel.DataContext = this;

      window.edtHost.Text = this.Attributes["Host"].Value.ToString();
      window.edtPort.Text = this.Attributes["Port"].Value.ToString();
      window.edtFrom.Text = this.Attributes["AddressFrom"].Value.ToString();
      window.edtTo.Text = this.Attributes["AddressTo"].Value.ToString();
      window.edtSubj.Text = this.Attributes["Subject"].Value.ToString();
      window.edtBody.Text = this.Attributes["Body"].Value.ToString();

      window.footer.BtnOK.Click += (s, e) => { window.DialogResult = true; };

      var result = window.ShowDialog();
      if (result == true)
      {
        this.Attributes["Host"].Value = window.edtHost.Text.Trim();
        this.Attributes["Port"].Value = window.edtPort.Text.Trim();
        this.Attributes["AddressFrom"].Value = window.edtFrom.Text.Trim();
        this.Attributes["AddressTo"].Value = window.edtTo.Text.Trim();
        this.Attributes["Subject"].Value = window.edtSubj.Text.Trim();
        this.Attributes["Body"].Value = window.edtBody.Text.Trim();

        // Only the base setter receives this empty string; the getter still returns the subject.
        this.CommandText = string.Empty;

        return true;
      }

      return false;
    }

    private Exception ThreadException = null;
    public void Execute(WorkflowExecutionContext context)
    {
      // The apartment state is left at its default here, because this thread creates no window.
      System.Threading.Thread thread = new System.Threading.Thread(SendAMail);
      thread.Start(new TaskThreadingContext(this, context));
      // Execute blocks here until the send ends, so the check below sees the worker's final
      // result.
      thread.Join();
      if (ThreadException != null)
      {
        throw new TaskExecutionException(ThreadException.Message, ThreadException);
      }
    }

    /// <summary>
    /// This static lock is shared by all SendMailTask instances, so sends are serialized; it is
    /// separate from the lock in FileDownloadTask.
    /// </summary>
    static object locker = new object();

    private void SendAMail(object arg)
    {
      lock (locker)
      {
        try
        {
          SendMailTask sendTask = (SendMailTask)(arg as TaskThreadingContext).Task;
          WorkflowExecutionContext context = ((TaskThreadingContext)arg).ExecutionContext;

          // Variables are resolved before use. The port text is then parsed with Convert.ToInt32,
          // so "25" becomes 25, while text that is not a number throws FormatException. Bad
          // addresses make MailMessage throw as well. Both errors land in the catch below.
          using (SmtpClient client = new SmtpClient(context.DereferenceVariables(sendTask.Attributes["Host"].Value),
                                                    Convert.ToInt32(context.DereferenceVariables(sendTask.Attributes["Port"].Value))))
          using (MailMessage message = new MailMessage(context.DereferenceVariables(sendTask.Attributes["AddressFrom"].Value),
                                                       context.DereferenceVariables(sendTask.Attributes["AddressTo"].Value),
                                                       context.DereferenceVariables(sendTask.Attributes["Subject"].Value),
                                                       context.DereferenceVariables(sendTask.Attributes["Body"].Value)))
          {
            // UTF-8 is applied to the body, the headers and the subject, so non-ASCII text in any
            // of them is encoded consistently.
            Encoding encoding = Encoding.UTF8;

            message.BodyEncoding = encoding;
            message.HeadersEncoding = encoding;
            message.SubjectEncoding = encoding;
            // Mail clients will render the body text as HTML markup.
            message.IsBodyHtml = true;
            // The SMTP server authenticates the credentials of the account running the process.
            client.UseDefaultCredentials = true;
            client.Send(message);

            // This clears an error left by a previous run, so Execute does not rethrow a stale
            // failure.
            ThreadException = null;
          }
        }
        catch (Exception ex)
        {
          // The exception is kept for Execute to rethrow on its own thread, instead of escaping
          // the worker thread.
          ThreadException = ex;
        }
      }
    }
  }
}
