// Stand-in for the Extended WPF Toolkit: its MessageBox, written for this program's calls; only the
// overloads this program calls. Both hand on to System.Windows.MessageBox.
using System.Windows;

namespace Microsoft.Windows.Controls
{
    /// <summary>Shows message boxes.</summary>
    public static class MessageBox
    {
        /// <summary>Shows a message box with a caption and buttons.</summary>
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button)
        {
            return System.Windows.MessageBox.Show(text, caption, button);
        }

        /// <summary>Shows a message box over an owner window, with buttons and an icon.</summary>
        public static MessageBoxResult Show(Window owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.MessageBox.Show(owner, text, caption, button, icon);
        }
    }
}
