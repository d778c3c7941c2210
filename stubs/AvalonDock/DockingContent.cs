// Stand-in for AvalonDock: the tab contents a DockingManager shows, written for this program's calls;
// only the members this program calls. No floating windows: IsFloatingAllowed is only kept.
using System.Windows;
using System.Windows.Controls;

namespace AvalonDock
{
    /// <summary>A tab that a DockingManager shows in one of its panes.</summary>
    public abstract class DockingContent : TabItem
    {
        /// <summary>Identifies the Title dependency property.</summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(DockingContent),
            new PropertyMetadata(null, (d, e) => ((DockingContent)d).Header = e.NewValue));

        /// <summary>Identifies the IsFloatingAllowed dependency property.</summary>
        public static readonly DependencyProperty IsFloatingAllowedProperty = DependencyProperty.Register(
            "IsFloatingAllowed", typeof(bool), typeof(DockingContent), new PropertyMetadata(true));

        /// <summary>The text shown as the tab header.</summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>Whether the content may float; kept only.</summary>
        public bool IsFloatingAllowed
        {
            get { return (bool)GetValue(IsFloatingAllowedProperty); }
            set { SetValue(IsFloatingAllowedProperty, value); }
        }

        /// <summary>Shows the content in the manager and selects it.</summary>
        public abstract void Show(DockingManager manager);

        /// <summary>Takes the content away from view.</summary>
        public abstract void Close();

        /// <summary>Shows, selects and focuses the content and makes it the active content.</summary>
        public void Activate()
        {
            DockingManager manager = Manager;
            Show(manager);
            Focus();
            manager.ActiveContent = this;
        }

        /// <summary>The manager whose pane holds this content, or null.</summary>
        internal DockingManager Manager
        {
            get
            {
                DependencyObject node = Parent;
                while (node != null && !(node is DockingManager))
                {
                    node = LogicalTreeHelper.GetParent(node);
                }
                return (DockingManager)node;
            }
        }

        /// <summary>Stops this content being the manager's active content.</summary>
        internal void Deactivate(DockingManager manager)
        {
            if (manager != null && manager.ActiveContent == this)
            {
                manager.ActiveContent = null;
            }
        }
    }

    /// <summary>A document tab in the manager's DocumentPane.</summary>
    public class DocumentContent : DockingContent
    {
        /// <summary>Adds the document to the DocumentPane when it is not there yet and selects it.</summary>
        public override void Show(DockingManager manager)
        {
            DocumentPane pane = manager.DocumentPane;
            if (!pane.Items.Contains(this))
            {
                pane.Items.Add(this);
            }
            IsSelected = true;
        }

        /// <summary>Removes the document from its pane.</summary>
        public override void Close()
        {
            DockingManager manager = Manager;
            ItemsControl pane = Parent as ItemsControl;
            if (pane != null)
            {
                pane.Items.Remove(this);
            }
            Deactivate(manager);
        }
    }

    /// <summary>A tool tab declared in a DockablePane; it can be hidden and folded.</summary>
    public class DockableContent : DockingContent
    {
        /// <summary>Makes the content and its pane visible, unfolded and selected.</summary>
        public override void Show(DockingManager manager)
        {
            Visibility = Visibility.Visible;
            Pane.Visibility = Visibility.Visible;
            Pane.SetFolded(false);
            IsSelected = true;
        }

        /// <summary>Hides the content; a pane with no visible content collapses too.</summary>
        public override void Close()
        {
            Visibility = Visibility.Collapsed;
            DockablePane pane = Pane;
            DockableContent other = null;
            foreach (object item in pane.Items)
            {
                DockableContent content = item as DockableContent;
                if (content != null && content.Visibility == Visibility.Visible)
                {
                    other = content;
                    break;
                }
            }
            if (other == null)
            {
                pane.Visibility = Visibility.Collapsed;
            }
            else if (IsSelected)
            {
                other.IsSelected = true;
            }
            Deactivate(Manager);
        }

        /// <summary>Folds the pane down to its tab strip, or unfolds it.</summary>
        public void ToggleAutoHide()
        {
            Pane.SetFolded(!Pane.IsFolded);
        }

        /// <summary>The pane holding this content.</summary>
        internal DockablePane Pane
        {
            get { return (DockablePane)Parent; }
        }
    }
}
