// Stand-in for the Extended WPF Toolkit: its BusyIndicator, written for this program's calls; only the
// members this program calls. While busy, a grey overlay with "Please wait..." covers the content.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Microsoft.Windows.Controls
{
    /// <summary>Shows its content, covered by a wait overlay while IsBusy is true.</summary>
    public class BusyIndicator : ContentControl
    {
        /// <summary>Identifies the IsBusy dependency property.</summary>
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            "IsBusy", typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false));

        private static readonly ControlTemplate BusyTemplate = CreateTemplate();

        /// <summary>Creates the indicator.</summary>
        public BusyIndicator()
        {
            Template = BusyTemplate;
        }

        /// <summary>Whether the wait overlay is shown.</summary>
        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        /// <summary>Swallows keys while busy; the overlay takes the mouse.</summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (IsBusy)
            {
                e.Handled = true;
            }
            base.OnPreviewKeyDown(e);
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetValue(TextBlock.TextProperty, "Please wait...");
            text.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            text.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            FrameworkElementFactory overlay = new FrameworkElementFactory(typeof(Border));
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x80, 0xC0, 0xC0, 0xC0)));
            overlay.SetBinding(VisibilityProperty, new Binding("IsBusy")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            overlay.AppendChild(text);
            FrameworkElementFactory root = new FrameworkElementFactory(typeof(Grid));
            root.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            root.AppendChild(overlay);
            return new ControlTemplate(typeof(BusyIndicator)) { VisualTree = root };
        }
    }
}
