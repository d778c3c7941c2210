/*
 * Code-behind for a WPF dialog; its constructor only builds the controls declared in its XAML
 * through InitializeComponent, and no other logic lives here.
 */
using Automator.Tasks;
using System.Windows;
using Automator.Tasks.Core;

namespace Automator.Tasks.Windows
{
    /// <summary>
    /// Interaction logic for SwitchResultTaskEditWindow.xaml
    /// </summary>
    public partial class SwitchResultTaskEditWindow : Window
    {
        #region Constructor

        #region SwitchResultTaskEditWindow()
        /// <summary>
        /// Default constructor
        /// </summary>
        public SwitchResultTaskEditWindow(): base()
        {
            this.InitializeComponent();
        }
        #endregion

        #endregion
    }
}
