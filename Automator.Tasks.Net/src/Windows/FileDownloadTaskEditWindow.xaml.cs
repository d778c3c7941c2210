/*
 * Code-behind for the download task's edit dialog. Its only logic is the Save button handler,
 * which lets the user choose the local file path.
 */
using System.CodeDom.Compiler;
using System.Net.Mime;
using System.Windows;
using Automator.Tasks.Core.UI;
using Microsoft.Win32;

namespace Automator.Tasks.Windows
{
  /// <summary>
  /// Interaction logic for FileDownloadTaskEditWindow.xaml
  /// </summary>
  public partial class FileDownloadTaskEditWindow : Window
  {
    public FileDownloadTaskEditWindow()
    {
      InitializeComponent();
    }

    private void BtnSave_Click(object sender, RoutedEventArgs e)
    {
      var dialog = new SaveFileDialog();
      dialog.Filter = "All Files (*.*)|*.*";
      // Choosing an existing file asks the user to confirm the overwrite.
      dialog.OverwritePrompt = true;
      dialog.Title = "Select File Location";
      dialog.ValidateNames = true;

      // ShowDialog returns false on cancel, so the local path field then keeps its previous text.
      if (dialog.ShowDialog(this).Value)
      {
        edtLocalFile.Text = dialog.FileName;
      }
    }
  }
}
