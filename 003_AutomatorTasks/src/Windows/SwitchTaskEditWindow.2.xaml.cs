using System.Windows;
using System.Windows.Controls;
using Automator.Tasks.Core.UI;
using Automator.Tasks.Core.Controls;

namespace Automator.Tasks.Windows
{
  /// <summary>Interaction logic for SwitchTaskEditWindow.xaml</summary>
  public partial class SwitchTaskEditWindow : Window
  {
    public SwitchTaskEditWindow()
    {
      this.InitializeComponent();
    }
  }
}
