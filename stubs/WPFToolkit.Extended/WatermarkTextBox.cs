// Stand-in for the Extended WPF Toolkit: its WatermarkTextBox, written for this program's calls; only
// the members this program calls. The watermark is drawn in grey by an adorner.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Microsoft.Windows.Controls
{
    /// <summary>A text box that shows a grey hint while it is empty and not focused.</summary>
    public class WatermarkTextBox : TextBox
    {
        /// <summary>Identifies the Watermark dependency property.</summary>
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register(
            "Watermark", typeof(object), typeof(WatermarkTextBox),
            new PropertyMetadata(null, (d, e) => ((WatermarkTextBox)d).UpdateWatermark()));

        private WatermarkAdorner adorner;

        /// <summary>Creates the text box.</summary>
        public WatermarkTextBox()
        {
            Loaded += (s, e) =>
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                if (adorner == null && layer != null)
                {
                    adorner = new WatermarkAdorner(this);
                    layer.Add(adorner);
                    UpdateWatermark();
                }
            };
        }

        /// <summary>The hint shown while the text is empty.</summary>
        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        /// <summary>Updates the hint as the text changes.</summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            UpdateWatermark();
        }

        /// <summary>Hides the hint while focused.</summary>
        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            UpdateWatermark();
        }

        /// <summary>Shows the hint again when the box is left empty.</summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            UpdateWatermark();
        }

        private void UpdateWatermark()
        {
            if (adorner != null)
            {
                bool show = string.IsNullOrEmpty(Text) && !IsKeyboardFocused && Watermark != null;
                adorner.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                adorner.InvalidateVisual();
            }
        }

        private sealed class WatermarkAdorner : Adorner
        {
            private readonly WatermarkTextBox box;

            public WatermarkAdorner(WatermarkTextBox box) : base(box)
            {
                this.box = box;
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                FormattedText text = new FormattedText(Convert.ToString(box.Watermark, CultureInfo.CurrentCulture),
                    CultureInfo.CurrentCulture, box.FlowDirection,
                    new Typeface(box.FontFamily, box.FontStyle, box.FontWeight, box.FontStretch),
                    box.FontSize, Brushes.Gray, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                double left = box.BorderThickness.Left + box.Padding.Left + 2;
                double top = (box.ActualHeight - text.Height) / 2;
                drawingContext.DrawText(text, new Point(left, top));
            }
        }
    }
}
