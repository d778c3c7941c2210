using Automator.Tasks.Core.UI;
using System.Windows;
using System.Windows.Controls;

namespace Automator.Tasks.Windows
{
  /// <summary>Interaction logic for CallTaskEditWindow.xaml</summary>
  public partial class CallTaskEditWindow : Window
  {
    public CallTaskEditWindow()
    {
      this.InitializeComponent();
    }
  }
}
