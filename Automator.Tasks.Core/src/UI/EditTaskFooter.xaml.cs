using System.Windows.Controls;

namespace Automator.Tasks.Core.UI
{
    /// <summary>
    /// The OK and Cancel buttons of a task dialog: the task sets the dialog's result on OK, Cancel closes it with false.
    /// </summary>
    public partial class EditTaskFooter : UserControl
    {
        public EditTaskFooter()
        {
            InitializeComponent();
        }
    }
}
