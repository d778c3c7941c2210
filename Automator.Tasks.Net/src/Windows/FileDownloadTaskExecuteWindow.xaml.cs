/*
 * Progress window shown during a download. It rejects every close request until allowClosing is
 * set, so it cannot be dismissed mid-download.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;

namespace Automator.Tasks.Windows
{
  /// <summary>
  /// Interaction logic for FileDownloadTaskExecuteWindow.xaml
  /// </summary>
  public partial class FileDownloadTaskExecuteWindow : System.Windows.Window
  {
    public bool allowClosing = false;

    public FileDownloadTaskExecuteWindow()
    {
      InitializeComponent();
    }

    private void Window_Closing(object sender, CancelEventArgs e)
    {
      // Close requests are cancelled until the download code sets allowClosing to true.
      e.Cancel = !allowClosing;
    }
  }
}
