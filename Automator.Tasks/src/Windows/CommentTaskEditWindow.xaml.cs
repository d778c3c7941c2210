/*
 * Code-behind for the comment edit dialog; the constructor only builds the XAML-declared controls,
 * which CommentTask.EditTask then fills and reads back.
 */
using Automator.Tasks;
using Automator.Tasks.Core;
using System.Windows;

namespace Automator.Tasks.Windows
{
    #region class CommentTaskEditWindow
    /// <summary>
    /// Interaction logic for CommentTaskEditWindow.xaml
    /// </summary>
    public partial class CommentTaskEditWindow : Window
    {
        #region Constructor

        #region CommentTaskEditWindow()
        /// <summary>
        /// Default constructor
        /// </summary>
        public CommentTaskEditWindow(): base()
        {
            this.InitializeComponent();
        }
        #endregion

        #endregion
    }
    #endregion
}
