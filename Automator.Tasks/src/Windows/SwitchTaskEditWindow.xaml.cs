/*
 * A window whose content and behavior all come from its XAML; the code here only builds it.
 */
using Automator.Tasks;
using Automator.Tasks.Core;
using System.Windows;
using System.Windows.Controls;
using Automator.Tasks.Core.UI;

namespace Automator.Tasks.Windows
{
    /// <summary>
    /// Interaction logic for SwitchTaskEditWindow.xaml
    /// </summary>
    public partial class SwitchTaskEditWindow : Window
    {
        #region Constructor

        #region SwitchTaskEditWindow()
        /// <summary>
        /// Default constructor
        /// </summary>
        public SwitchTaskEditWindow() : base()
        {
            // InitializeComponent loads the XAML and wires its named controls and handlers.
            this.InitializeComponent();
        }
        #endregion

        #endregion
    }
}
