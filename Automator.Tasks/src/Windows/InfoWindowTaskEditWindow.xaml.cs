/*
 * Window code-behind whose constructor only builds the XAML-declared content through
 * InitializeComponent; it adds no behavior of its own.
 */
using Automator.Tasks.Core.UI;
using System.Windows;
using System.Windows.Controls;

namespace Automator.Tasks.Windows
{
  /// <summary>Interaction logic for InfoWindowTaskEditWindow.xaml</summary>
  public partial class InfoWindowTaskEditWindow : Window
  {
    public InfoWindowTaskEditWindow()
    {
      this.InitializeComponent();
    }
  }
}
