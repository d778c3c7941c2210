/*
 * Code-behind for the group edit dialog; the constructor only builds the XAML-declared controls,
 * which GroupTask.EditTask then binds, fills and reads back.
 */
using Automator.Tasks;
using System.Windows;
using Automator.Tasks.Core;

namespace Automator.Tasks.Windows
{
    /// <summary>
    /// Interaction logic for GroupTaskEditWindow.xaml
    /// </summary>
    public partial class GroupTaskEditWindow : Window
    {
        #region Constructor

        #region GroupTaskEditWindow()
        /// <summary>
        /// Default constructor
        /// </summary>
        public GroupTaskEditWindow(): base()
        {
            this.InitializeComponent();
        }
        #endregion

        #endregion
    }
}
