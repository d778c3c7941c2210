// Stand-in for AvalonWizard: a wizard that shows its pages one at a time, written for this
// program's calls; only the members this program calls.
using System;
using System.Windows;
using System.Windows.Controls;

namespace AvalonWizard
{
    /// <summary>One page of a Wizard.</summary>
    public class WizardPage : ContentControl
    {
    }

    /// <summary>Data for the Wizard.CurrentPageChanged event.</summary>
    public class CurrentPageChangedEventArgs : EventArgs
    {
        /// <summary>Creates the arguments for the page now shown.</summary>
        public CurrentPageChangedEventArgs(WizardPage newPage)
        {
            NewPage = newPage;
        }

        /// <summary>The page now shown.</summary>
        public WizardPage NewPage { get; private set; }

        /// <summary>Set by a handler that has dealt with the change.</summary>
        public bool Handled { get; set; }
    }

    /// <summary>Shows its WizardPages one at a time with Back, Next, Finish and Cancel buttons.</summary>
    public class Wizard : ItemsControl
    {
        private static readonly ControlTemplate WizardTemplate = CreateTemplate();
        private int index;
        private Button back;
        private Button next;
        private Button finish;
        private ContentPresenter host;

        /// <summary>Creates an empty wizard.</summary>
        public Wizard()
        {
            Template = WizardTemplate;
        }

        /// <summary>Raised when the Cancel button is clicked.</summary>
        public event RoutedEventHandler Cancelled;

        /// <summary>Raised when the Finish button is clicked.</summary>
        public event RoutedEventHandler Finished;

        /// <summary>Raised after another page is shown.</summary>
        public event EventHandler<CurrentPageChangedEventArgs> CurrentPageChanged;

        /// <summary>Finds the buttons and the page host and shows the current page.</summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            back = (Button)GetTemplateChild("PART_Back");
            next = (Button)GetTemplateChild("PART_Next");
            finish = (Button)GetTemplateChild("PART_Finish");
            host = (ContentPresenter)GetTemplateChild("PART_Page");
            back.Click += (s, e) => MoveTo(index - 1);
            next.Click += (s, e) => MoveTo(index + 1);
            finish.Click += (s, e) => Raise(Finished);
            ((Button)GetTemplateChild("PART_Cancel")).Click += (s, e) => Raise(Cancelled);
            ShowPage();
        }

        private void MoveTo(int newIndex)
        {
            index = newIndex;
            ShowPage();
            if (CurrentPageChanged != null)
            {
                CurrentPageChanged(this, new CurrentPageChangedEventArgs(Items[index] as WizardPage));
            }
        }

        private void ShowPage()
        {
            int last = Items.Count - 1;
            host.Content = index <= last ? Items[index] : null;
            back.IsEnabled = index > 0;
            next.IsEnabled = index < last;
            finish.IsEnabled = index == last;
        }

        /// <summary>Calls the handlers in turn, as a routed event does, until one marks it handled.</summary>
        private void Raise(RoutedEventHandler handler)
        {
            if (handler != null)
            {
                RoutedEventArgs args = new RoutedEventArgs();
                foreach (RoutedEventHandler each in handler.GetInvocationList())
                {
                    if (!args.Handled)
                    {
                        each(this, args);
                    }
                }
            }
        }

        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory bar = new FrameworkElementFactory(typeof(StackPanel));
            bar.SetValue(DockPanel.DockProperty, Dock.Bottom);
            bar.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            bar.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            bar.SetValue(MarginProperty, new Thickness(8));
            string[] names = { "Back", "Next", "Finish", "Cancel" };
            string[] captions = { "< Back", "Next >", "Finish", "Cancel" };
            for (int i = 0; i < names.Length; i++)
            {
                FrameworkElementFactory button = new FrameworkElementFactory(typeof(Button), "PART_" + names[i]);
                button.SetValue(ContentControl.ContentProperty, captions[i]);
                button.SetValue(MinWidthProperty, 75.0);
                button.SetValue(MarginProperty, new Thickness(4, 0, 0, 0));
                bar.AppendChild(button);
            }
            FrameworkElementFactory root = new FrameworkElementFactory(typeof(DockPanel));
            root.AppendChild(bar);
            root.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter), "PART_Page"));
            return new ControlTemplate(typeof(Wizard)) { VisualTree = root };
        }
    }
}
