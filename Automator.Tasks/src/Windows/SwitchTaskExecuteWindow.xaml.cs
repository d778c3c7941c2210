using System.Windows;
using System.Windows.Controls;
using Automator.Tasks.Core;

namespace Automator.Tasks.Windows
{
    /// <summary>Interaction logic for SwitchTaskExecuteWindow.xaml</summary>
    public partial class SwitchTaskExecuteWindow : Window
    {
        #region Constructor
        public SwitchTaskExecuteWindow()
        {
            this.InitializeComponent();
        }
        #endregion

        #region UI Events
        /// <summary>
        /// Finish button click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
    }
}
