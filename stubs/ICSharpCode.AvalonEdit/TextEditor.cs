// Stand-in for AvalonEdit: its TextEditor, written for this program's calls; only the members this
// program calls. A plain multi-line text box with an optional line-number gutter. SyntaxHighlighting
// is kept only: colouring is a renderer's work and is left out.
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Highlighting;

[assembly: XmlnsDefinition("http://icsharpcode.net/sharpdevelop/avalonedit", "ICSharpCode.AvalonEdit")]

namespace ICSharpCode.AvalonEdit
{
    /// <summary>A plain text editor that accepts Return and Tab, scrolls and can number its lines.</summary>
    public class TextEditor : Control
    {
        private static readonly ControlTemplate EditorTemplate = CreateTemplate();
        private readonly TranslateTransform gutterOffset = new TranslateTransform();
        private string text = string.Empty;
        private bool showLineNumbers;
        private TextBox box;
        private FrameworkElement gutter;
        private TextBlock lineNumbers;

        /// <summary>Creates an empty editor; focus goes to its inner text box.</summary>
        public TextEditor()
        {
            Template = EditorTemplate;
            Focusable = false;
        }

        /// <summary>The edited text.</summary>
        public string Text
        {
            get { return box != null ? box.Text : text; }
            set
            {
                text = value ?? string.Empty;
                if (box != null)
                {
                    box.Text = text;
                }
            }
        }

        /// <summary>Whether a line-number gutter is shown beside the text.</summary>
        public bool ShowLineNumbers
        {
            get { return showLineNumbers; }
            set
            {
                showLineNumbers = value;
                if (gutter != null)
                {
                    gutter.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>The highlighting chosen for the text; kept only.</summary>
        public IHighlightingDefinition SyntaxHighlighting { get; set; }

        /// <summary>Finds the text box and the gutter and fills them.</summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            box = (TextBox)GetTemplateChild("PART_Text");
            gutter = (FrameworkElement)GetTemplateChild("PART_Gutter");
            lineNumbers = (TextBlock)GetTemplateChild("PART_LineNumbers");
            lineNumbers.RenderTransform = gutterOffset;
            box.TextChanged += (s, e) => NumberLines();
            box.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler((s, e) => gutterOffset.Y = -e.VerticalOffset));
            box.Text = text;
            ShowLineNumbers = showLineNumbers;
            NumberLines();
        }

        private void NumberLines()
        {
            int count = box.Text.Split('\n').Length;
            StringBuilder numbers = new StringBuilder("1");
            for (int i = 2; i <= count; i++)
            {
                numbers.Append('\n').Append(i);
            }
            lineNumbers.Text = numbers.ToString();
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory numbers = new FrameworkElementFactory(typeof(TextBlock), "PART_LineNumbers");
            numbers.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Right);
            numbers.SetValue(TextBlock.ForegroundProperty, Brushes.Gray);
            numbers.SetValue(MarginProperty, new Thickness(4, 0, 6, 0));
            FrameworkElementFactory gutter = new FrameworkElementFactory(typeof(Border), "PART_Gutter");
            gutter.SetValue(DockPanel.DockProperty, Dock.Left);
            gutter.SetValue(ClipToBoundsProperty, true);
            gutter.AppendChild(numbers);
            FrameworkElementFactory box = new FrameworkElementFactory(typeof(TextBox), "PART_Text");
            box.SetValue(TextBox.AcceptsReturnProperty, true);
            box.SetValue(TextBox.AcceptsTabProperty, true);
            box.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            box.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            box.SetValue(BorderThicknessProperty, new Thickness(0));
            box.SetValue(PaddingProperty, new Thickness(0));
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(gutter);
            panel.AppendChild(box);
            FrameworkElementFactory frame = new FrameworkElementFactory(typeof(Border));
            frame.SetValue(Border.BorderBrushProperty, Brushes.Gray);
            frame.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            frame.AppendChild(panel);
            return new ControlTemplate(typeof(TextEditor)) { VisualTree = frame };
        }
    }
}
