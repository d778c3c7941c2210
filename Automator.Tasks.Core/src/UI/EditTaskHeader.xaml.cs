using System.Windows.Controls;

namespace Automator.Tasks.Core.UI
{
    /// <summary>
    /// Shows the edited task's image, title and description; its ContentPanel takes the task as DataContext.
    /// </summary>
    public partial class EditTaskHeader : UserControl
    {
        public EditTaskHeader()
        {
            InitializeComponent();
        }
    }
}
