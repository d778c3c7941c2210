using System.CodeDom.Compiler;
using System.Windows;

namespace Automator.Tasks.Windows
{
  /// <summary>
  /// Interaction logic for SendMailTaskEditWindow.xaml
  /// </summary>
  public partial class SendMailTaskEditWindow : Window
  {
    public SendMailTaskEditWindow()
    {
      InitializeComponent();
    }
  }
}
