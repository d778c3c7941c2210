// Stand-in for AvalonDock: the docking manager and its panes, written for this program's calls;
// only the members this program calls. Panes are tab controls docked in a DockPanel.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Xml.Linq;

namespace AvalonDock
{
    /// <summary>The pane that holds the documents.</summary>
    public class DocumentPane : TabControl
    {
    }

    /// <summary>A docked pane that holds tool contents; it can be folded to its tab strip.</summary>
    public class DockablePane : TabControl
    {
        private object savedSize = DependencyProperty.UnsetValue;

        /// <summary>Whether only the tab strip is shown.</summary>
        internal bool IsFolded { get; private set; }

        /// <summary>Folds the pane down to its tab strip, or unfolds it.</summary>
        internal void SetFolded(bool folded)
        {
            if (folded == IsFolded)
            {
                return;
            }
            IsFolded = folded;
            ApplyTemplate();
            UIElement host = Template == null ? null : Template.FindName("PART_SelectedContentHost", this) as UIElement;
            if (host != null)
            {
                host.Visibility = folded ? Visibility.Collapsed : Visibility.Visible;
            }
            Dock dock = DockPanel.GetDock(this);
            DependencyProperty size = dock == Dock.Left || dock == Dock.Right ? WidthProperty : HeightProperty;
            if (folded)
            {
                savedSize = ReadLocalValue(size);
                SetValue(size, double.NaN);
            }
            else if (savedSize == DependencyProperty.UnsetValue)
            {
                ClearValue(size);
            }
            else
            {
                SetValue(size, savedSize);
            }
        }
    }

    /// <summary>Lays out DockablePanes along its edges and a DocumentPane (last child) in the middle.</summary>
    public class DockingManager : DockPanel
    {
        private DocumentContent lastDocument;

        /// <summary>Creates the manager and starts following focus and document selection.</summary>
        public DockingManager()
        {
            AddHandler(Keyboard.GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(OnGotKeyboardFocus), true);
            AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(OnSelectionChanged), true);
        }

        /// <summary>Raised when ActiveDocument changes.</summary>
        public event EventHandler ActiveDocumentChanged;

        /// <summary>The selected document of the DocumentPane, or null.</summary>
        public DocumentContent ActiveDocument
        {
            get { return DocumentPane == null ? null : DocumentPane.SelectedItem as DocumentContent; }
        }

        /// <summary>The content last focused or activated, document or dockable.</summary>
        public DockingContent ActiveContent { get; internal set; }

        /// <summary>The documents of the DocumentPane.</summary>
        public IEnumerable<DocumentContent> Documents
        {
            get { return DocumentPane.Items.OfType<DocumentContent>().ToList(); }
        }

        /// <summary>The pane that holds the documents.</summary>
        internal DocumentPane DocumentPane
        {
            get { return Children.OfType<DocumentPane>().FirstOrDefault(); }
        }

        /// <summary>Writes which dockable contents are shown and folded to an XML file.</summary>
        public void SaveLayout(string path)
        {
            XElement root = new XElement("Layout");
            foreach (DockableContent content in DockableContents())
            {
                root.Add(new XElement("Content",
                    new XAttribute("Name", content.Name),
                    new XAttribute("Shown", content.Visibility == Visibility.Visible),
                    new XAttribute("Folded", content.Pane.IsFolded)));
            }
            new XDocument(root).Save(path);
        }

        /// <summary>Reads a file written by SaveLayout and applies it to the dockable contents.</summary>
        public void RestoreLayout(string path)
        {
            foreach (XElement element in XDocument.Load(path).Root.Elements("Content"))
            {
                DockableContent content = DockableContents().FirstOrDefault(c => c.Name == (string)element.Attribute("Name"));
                if (content == null)
                {
                    continue;
                }
                if ((bool)element.Attribute("Shown"))
                {
                    content.Show(this);
                }
                else
                {
                    content.Close();
                }
                content.Pane.SetFolded((bool)element.Attribute("Folded"));
            }
        }

        private IEnumerable<DockableContent> DockableContents()
        {
            return Children.OfType<DockablePane>().SelectMany(p => p.Items.OfType<DockableContent>()).ToList();
        }

        private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            DependencyObject node = e.OriginalSource as DependencyObject;
            while (node != null && node != this)
            {
                if (node is DocumentPane || node is DockablePane)
                {
                    ActiveContent = ((TabControl)node).SelectedItem as DockingContent;
                    return;
                }
                node = node is Visual || node is Visual3D ? VisualTreeHelper.GetParent(node) : LogicalTreeHelper.GetParent(node);
            }
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource != DocumentPane || ActiveDocument == lastDocument)
            {
                return;
            }
            lastDocument = ActiveDocument;
            if (ActiveDocumentChanged != null)
            {
                ActiveDocumentChanged(this, EventArgs.Empty);
            }
        }
    }
}
