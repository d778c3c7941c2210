/*
 * Shows an exception's full ToString text, with inner exceptions and stack trace, in a read-only
 * box that can be copied to the clipboard. Continue only closes the dialog, while Shutdown also
 * ends the application.
 */
using System.Windows;

namespace Automator.Windows
{
/// <summary>
/// Interaction logic for ExceptionWindow.xaml
/// </summary>
public partial class ExceptionWindow : Window
{
 #region Region Constructor

 public ExceptionWindow(System.Exception ex)
{
 InitializeComponent();
 edtTrace.Text = ex.ToString();
}

 #endregion Region Constructor

 #region Region Events

 private void BtnContinue_Click(object sender, RoutedEventArgs e)
{
 Close();
}

 private void BtnShutdown_Click(object sender, RoutedEventArgs e)
{
 Close();
 Application.Current.Shutdown();
}

 private void BtnCopy_Click(object sender, RoutedEventArgs e)
{
 Clipboard.SetText(edtTrace.Text, TextDataFormat.Text);
}

 #endregion Region Events
}
}
