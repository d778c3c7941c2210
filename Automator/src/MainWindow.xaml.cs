/*
 * Runs the main window of a task-automation editor. It keeps one Solution for the window's whole
 * lifetime and opens each of its Workflow objects as a tab in the AvalonDock docking manager, with
 * a task tree bound to that workflow's task collection. User actions arrive as routed commands
 * registered on the MainWindow class in RegisterCustomRoutedCommands. Most commands pair an
 * Executed handler with a CanExecute handler, and both inspect the active document or content to
 * decide what to act on. Tasks are reordered and reparented by drag and drop, which shares
 * _isDragging, _startPoint and _isContextMenuOpened across the mouse handlers. Saving goes through
 * SaveEntity, and SaveChanges stands between the user and any step that would discard unsaved
 * work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Automator.Classes;
using Automator.Runtime;
using System.IO;
using System.Collections.ObjectModel;
using Automator.Runtime.Wizards;
using Microsoft.Windows.Controls;
using Automator.Classes.WPFToolkit;
using Automator.Windows;
using System.Diagnostics;
using Automator.Runtime.Classes;
using System.Data;
using MessageBox = Microsoft.Windows.Controls.MessageBox;

namespace Automator
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {

        #region Fields

        /// <summary>
        /// The one solution behind the solution tree. Window_Loaded creates it, and
        /// NewSolutionCommandExecuted empties it in place rather than replacing it, so
        /// solutionContent and the tree's wrapper collection keep pointing at the live object.
        /// </summary>
        private Solution solution;

        /// <summary>
        /// True while StartDrag is inside DoDragDrop and while AddDependencyCommandExecuted shows
        /// its dialogs; treeWorkflow_MouseMove refuses to start another drag while it is set.
        /// </summary>
        private bool _isDragging;
        /// <summary>
        /// Window-relative position of the last left-button press in a task tree;
        /// treeWorkflow_MouseMove measures the drag distance from this point.
        /// </summary>
        private Point _startPoint;

        /// <summary>
        /// Set between ContextMenu_Opened and ContextMenu_Closed so that moving the mouse with the
        /// left button held over an open context menu never starts a task drag.
        /// </summary>
        private bool _isContextMenuOpened;

        #endregion


        #region Public constructors

        public MainWindow()
        {
            InitializeComponent();
        }

        #endregion


        #region Event handlers

        
        /// <summary>
        /// One-time setup on load. Command bindings are registered first, before anything that uses
        /// the commands, and the solution is created before it is handed to solutionContent and the
        /// tree.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // RegisterClassCommandBinding attaches the bindings to the MainWindow type, not to
            // this instance, so running this again would add a second set of identical bindings.
            RegisterCustomRoutedCommands();

            // loads settings
            string settingsFile = System.IO.Path.Combine(Runtime.Environment.xmlDir, "settings.xml");
            // With no settings file, Settings keeps whatever values it already holds.
            if (File.Exists(settingsFile))
            {
                using (StreamReader sr = new StreamReader(settingsFile))
                {
                    // An empty settings file is skipped, so ReadSettings is only ever given
                    // non-empty text.
                    if (!sr.EndOfStream)
                    {
                        Settings.ReadSettings(sr.ReadToEnd());
                    }
                }
            }

            // data binding for execution targets combo
            cmbOutputTargets.ItemsSource = new ObservableCollection<string>{"Workflow", "Solution"};
            // Starts on the "Workflow" target. DockingManager_ActiveDocumentChanged compares
            // SelectedValue against these same literal strings, so the two places must stay in
            // step.
            cmbOutputTargets.SelectedIndex = 0;

            // bind clipboard list
            this.lstClipboard.ItemsSource = TaskClipboard.Instance;

            // creates a new solution here
            solution = new Runtime.Solution();

            // wraps the solution for the solution tree
            ObservableCollection<RuntimeEntity> tempCollection = new ObservableCollection<RuntimeEntity>();
            // The tree needs a collection for ItemsSource, so the single solution becomes the one
            // root node, with its workflows below it.
            tempCollection.Add(solution);

            // creates solution document
            solutionContent.SolutionInstance = solution;
            // solutionContent keeps solutionTree as its WorkflowTree. The Edit, Remove and Delete
            // workflow commands and SolutionWorkflowCanExecute read the selection through this
            // property.
            solutionContent.WorkflowTree = solutionTree;
            solutionContent.WorkflowTree.ItemsSource = tempCollection;

            // If a start page is already open (DockingManager_Loaded also adds one), this call
            // only activates it rather than showing a second one.
            AddStartPageDocument();
        }

        private void MnuExit_Click(object sender, RoutedEventArgs e)
        {
            // Closing goes through Window_Closing, which can cancel it when the user backs out of
            // the save prompt.
            this.Close();
        }

        /// <summary>
        /// Opens the double-clicked workflow. The event is marked handled first so it does not
        /// bubble further up the tree.
        /// </summary>
        private void LstWorkflows_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
            TreeView treeOfSolutions = sender as TreeView;
            // The solution root node can also be selected, so only Workflow items open a document.
            if (treeOfSolutions.SelectedItem != null && treeOfSolutions.SelectedItem is Workflow)
            {
                AddWorkflowDocument(treeOfSolutions.SelectedItem as Workflow);
            }
        }

        /// <summary>
        /// Clicking this checkbox counts as an edit to the active workflow, so that workflow is
        /// flagged modified. Nothing changes when the active document is not a workflow.
        /// </summary>
        private void ChkActive_Click(object sender, RoutedEventArgs e)
        {
            if (dockingManager.ActiveDocument is WorkflowDocument)
            {
                (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.Modified = true;
            }
            e.Handled = true;
        }

        /// <summary>
        /// This handler and the three after it each pass a web address to the shell, which opens it
        /// in the default browser, and then mark the click handled.
        /// </summary>
        private void WebAvalonDock_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://avalondock.codeplex.com"));
            e.Handled = true;
        }

        private void WebWPFToolkit_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://wpftoolkit.codeplex.com"));
            e.Handled = true;
        }

        private void WebAvalonEdit_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://avalonedit.net"));
            e.Handled = true;
        }

        private void WebAvalonWizard_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://avalonwizard.codeplex.com"));
            e.Handled = true;
        }

        #endregion


        #region Dropping management

        /// <summary>
        /// Returns true when the caller may go on: nothing is unsaved, the user chose No, or a Yes
        /// save left nothing unsaved. It returns false when the caller must stop: Cancel, or the
        /// dialog was closed without a choice.
        /// </summary>
        private bool SaveChanges()
        {
            SaveChangesWindow saveChangesWindow = new SaveChangesWindow();
            saveChangesWindow.Owner = this;

            foreach (Workflow workflow in solution.Workflows)
            {
                // A workflow counts as unsaved if it is modified or has never been given a file
                // name. Database saves also store their name in FileName, so a workflow saved
                // there does not count.
                if (workflow.Modified || string.IsNullOrEmpty(workflow.FileName))
                {
                    saveChangesWindow.AddChangedDocument(workflow.Name);
                }
            }
            // && binds tighter than ||, so this reads Modified || (no file name && at least one
            // workflow). An unmodified, never-saved solution with zero workflows is therefore not
            // listed.
            if (solution.Modified || string.IsNullOrEmpty(solution.FileName) && solution.Workflows.Count > 0)
            {
                saveChangesWindow.AddChangedDocument(solution.Name);
            }

            if (saveChangesWindow.ChangedCount > 0)
            {
                // ShowDialog returns a nullable bool whose Value is the dialog result. A false
                // result falls through to the return false below, which aborts the caller.
                if (saveChangesWindow.ShowDialog().Value)
                {
                    switch (saveChangesWindow.Result)
                    {
                        case WindowShowResult.Yes:
                            // SaveAll is handled by SaveAllCommandExecuted. It saves every
                            // workflow and then the solution, and may open Save As dialogs along
                            // the way.
                            AutomatorCommands.SaveAll.Execute(null, null);
                            // The recursion re-scans everything. Items still unsaved, for example
                            // because a Save As dialog was cancelled or an error was logged, bring
                            // up the prompt again. The loop ends once nothing is unsaved or the
                            // user picks No or Cancel.
                            return SaveChanges(); // asks again for what could not be saved
                        case WindowShowResult.No:
                            return true;
                        case WindowShowResult.Cancel:
                            return false;
                        default:
                            return false;
                    }
                }
                return false;
            }
            return true;
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is cancelled whenever SaveChanges says to stop. Only when closing goes ahead
            // are documents closed and the layout written.
            e.Cancel = !SaveChanges();

            if (!e.Cancel)
            {
                //clean temporary documents
                ObservableCollection<AvalonDock.DocumentContent> collectionToRemove = new ObservableCollection<AvalonDock.DocumentContent>();
                // Documents to close are first gathered into a separate list, then closed in a
                // second loop, rather than being closed while Documents is still being enumerated.
                foreach (var item in dockingManager.Documents)
                {
                    // outputContent, clipboardContent and solutionContent are the fixed panes and
                    // stay. Every other document, such as workflow tabs and the start page, is
                    // closed before SaveLayout runs.
                    if (!item.Name.Equals("outputContent") && !item.Name.Equals("clipboardContent") && !item.Name.Equals("solutionContent"))
                    {
                        collectionToRemove.Add(item);
                    }
                }
                foreach (var item in collectionToRemove)
                {
                    item.Close();
                }
                // save Layout to file
                string filePath = System.IO.Path.Combine(Runtime.Environment.xmlDir, "layout.xml");
                // DockingManager_Loaded reads this same file on the next start to restore the
                // panes.
                dockingManager.SaveLayout(filePath);
            }
        }

        /// <summary>
        /// Opens a non-modal LogVisualizer for the selected log entry. Each double-click opens
        /// another window, so several can be open at once.
        /// </summary>
        private void LstOutput_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (lstOutput.SelectedItem != null)
            {
                LogVisualizer logWindow = new LogVisualizer();
                logWindow.Owner = this;
                logWindow.pnlContent.DataContext = lstOutput.SelectedItem as LogItem;
                logWindow.Show();
            }
        }

        /// <summary>
        /// A drag starts only when none is running, no context menu is open, the left button is
        /// held, the element under the pointer has data, and the pointer has moved beyond the
        /// system minimum on either axis. For example, with a minimum of 4, a press at X=10
        /// followed by a move to X=15 (difference 5) starts a drag, while a move to X=14 does not.
        /// </summary>
        private void treeWorkflow_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!_isDragging && !_isContextMenuOpened && e.LeftButton == MouseButtonState.Pressed)
            {
                // Marked handled as soon as the button is held, even if no drag results, so outer
                // elements do not also react to the move.
                e.Handled = true;
                // Empty tree space and other elements without a DataContext never start a drag.
                if ((e.OriginalSource as FrameworkElement).DataContext != null)
                {
                    // GetPosition(null) is relative to the window, the same reference
                    // treeWorkflow_MouseDown used for _startPoint, so the two points are
                    // comparable.
                    Point mousePos = e.GetPosition(null);
                    if ((Math.Abs(mousePos.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance) || (Math.Abs(mousePos.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance))
                    {
                        StartDrag(e);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the move cursor only for data in the Serializable format that StartDrag produces.
        /// Anything else gets the no-drop cursor.
        /// </summary>
        private void treeWorkflow_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.Serializable))
            {
                e.Effects = DragDropEffects.Move;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Moves the dropped task beneath the task it was dropped on, or to the root of the active
        /// workflow when the drop lands on something that is not a task. The drop is applied to the
        /// active WorkflowDocument's workflow.
        /// </summary>
        private void treeWorkflow_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.Serializable))
            {
                e.Handled = true;
                Automator.Tasks.Core.Task droppedTask = (Automator.Tasks.Core.Task)e.Data.GetData(DataFormats.Serializable);
                Automator.Tasks.Core.Task dropLocationTask = (e.OriginalSource as FrameworkElement).DataContext as Automator.Tasks.Core.Task;
                Automator.Tasks.Core.Task ancestor = dropLocationTask;
                // Climbs from the drop target through ParentTask links. Reaching the dropped task
                // means the target is that task or one of its descendants, and the drop is
                // ignored, since the task cannot become a child of itself. For example, dropping A
                // onto its grandchild C climbs C, B, A, matches A, and leaves the tree unchanged.
                while (ancestor != null && !droppedTask.Equals(ancestor))
                {
                    ancestor = ancestor.ParentTask;
                }
                if (ancestor == null) //if not dropping in itself or in one of its dependents
                {
                    // The task is detached from its current place, a parent's dependencies or the
                    // workflow root, before it is attached anywhere else, so it never sits in two
                    // places.
                    if (droppedTask.ParentTask != null) //if has a parent
                    {
                        droppedTask.ParentTask.RemoveDependency(droppedTask);
                    }
                    else //it's a parent task
                    {
                        (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.Tasks.Remove(droppedTask);
                    }

                    // dropLocationTask is null when the drop target's DataContext is not a task,
                    // such as empty tree space, so the task lands at the root.
                    if (dropLocationTask != null) //if not at the root
                    {
                        dropLocationTask.AddDependency(droppedTask);
                    }
                    else //at the root
                    {
                        (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.Tasks.Add(droppedTask);
                    }

                    (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.Modified = true;
                }
            }
        }

        /// <summary>
        /// Records where a left-button press happened, as the origin for the drag-distance test in
        /// treeWorkflow_MouseMove.
        /// </summary>
        private void treeWorkflow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                _startPoint = e.GetPosition(null);
            }
        }

        /// <summary>
        /// DragDrop.DoDragDrop does not return until the drop completes or is cancelled, so
        /// _isDragging stays true for the whole operation and the drop handler runs inside this
        /// call.
        /// </summary>
        private void StartDrag(MouseEventArgs e)
        {
            _isDragging = true;
            Automator.Tasks.Core.Task dragTask = (e.OriginalSource as FrameworkElement).DataContext as Automator.Tasks.Core.Task;
            // The task travels under DataFormats.Serializable, the same format that
            // treeWorkflow_DragOver and treeWorkflow_Drop check for and cast back to a Task.
            DataObject dataObject = new DataObject(DataFormats.Serializable, dragTask);
            DragDrop.DoDragDrop(e.Source as FrameworkElement, dataObject, DragDropEffects.Move);

            _isDragging = false;
        }

        #endregion


        #region Task selection and fire up

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            _isContextMenuOpened = true;
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            _isContextMenuOpened = false;
        }

        #endregion


        #region Helper methods

        /// <summary>
        /// Styles each toolbar on load: transparent background, no keyboard focus, and no item ever
        /// moved to the overflow panel.
        /// </summary>
        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            ToolBar toolBar = sender as ToolBar;
            toolBar.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Transparent);
            toolBar.Focusable = false;

            foreach (FrameworkElement item in toolBar.Items)
            {
                ToolBar.SetOverflowMode(item, OverflowMode.Never);
            }

            // Hides the Overflow Button
            FrameworkElement overflowGrid = toolBar.Template.FindName("OverflowGrid", toolBar) as FrameworkElement;
            if (overflowGrid != null)
            {
                overflowGrid.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Pastes the double-clicked clipboard task into the active workflow. Both a workflow
        /// document and a selected clipboard item are required.
        /// </summary>
        private void LstClipboard_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (dockingManager.ActiveDocument is WorkflowDocument && lstClipboard.SelectedItem != null)
            {
                TaskClipboard.Paste(lstClipboard.SelectedItem as Automator.Tasks.Core.Task, (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance);
            }
        }

        /// <summary>
        /// Focusing a TreeViewItem makes it selected, so the item under a right-click becomes the
        /// TasksTree.SelectedItem that the context-menu task commands act on.
        /// </summary>
        private void treeWorkflow_RightClick(object sender, MouseEventArgs e)
        {
            // Give a focus to the item
            if (sender != null && sender is TreeViewItem)
                (sender as TreeViewItem).Focus();
        }

        #region Output targets management
        /// <summary>
        /// A new output target just re-runs the active-document logic, which rebinds lstOutput to
        /// the matching log.
        /// </summary>
        private void cmbOutputTargets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DockingManager_ActiveDocumentChanged(null, new EventArgs());
        }

        /// <summary>
        /// When a saved layout exists, it is restored and a start page is added again, since
        /// Window_Closing closed the start page before saving. On first run, with no layout file,
        /// the output pane is set to auto-hide.
        /// </summary>
        private void DockingManager_Loaded(object sender, RoutedEventArgs e)
        {
            string filePath = System.IO.Path.Combine(Runtime.Environment.xmlDir, "layout.xml");
            if (File.Exists(filePath))
            {
                dockingManager.RestoreLayout(filePath);
                AddStartPageDocument();
            }
            else
            {
                outputContent.ToggleAutoHide();
            }
        }

        #endregion

        #endregion


        #region Workflow Document methods

        /// <summary>
        /// Keeps at most one tab per workflow. If one already shows this workflow it is activated
        /// and returned. Otherwise a new tab is built with a drag-enabled task tree bound to
        /// workflow.Tasks, so changes to that collection appear directly in the tree.
        /// </summary>
        private WorkflowDocument AddWorkflowDocument(Workflow workflow)
        {
            // check existence
            foreach (AvalonDock.DocumentContent item in dockingManager.Documents)
            {
                if (item is WorkflowDocument && (item as WorkflowDocument).WorkflowInstance.Equals(workflow))
                {
                    item.Activate();
                    return item as WorkflowDocument;
                }
            }

            // document creation
            WorkflowDocument document = new WorkflowDocument();
            // Workflow tabs can only be docked, never floated.
            document.IsFloatingAllowed = false;
            document.WorkflowInstance = workflow;
            document.Title = workflow.Name;
            // document content creation
            DockPanel content = new DockPanel();
            content.LastChildFill = true;
            // tasks tree creation
            TreeView tasksTree = new TreeView() { Focusable = true, AllowDrop = true, ItemTemplate = Resources["workflowTreeTemplate"] as HierarchicalDataTemplate, ItemContainerStyle = Resources["workflowTreeItemStyle"] as Style };
            document.TasksTree = tasksTree;
            // tasks tree events binding
            tasksTree.ItemsSource = workflow.Tasks;
            // PreviewDrop is a tunnelling event, so treeWorkflow_Drop runs when the drop reaches
            // the tree, before the item under the pointer gets the bubbling Drop.
            tasksTree.PreviewDrop += new DragEventHandler(treeWorkflow_Drop);
            // bindig document content
            content.Children.Add(tasksTree);
            // Besides this content, the tab title is refreshed from workflow.Name on each
            // ModifiedChanged, so the tab follows any name change, including the one SaveEntity
            // makes after saving.
            document.Content = content;

            // document events binding
            workflow.ModifiedChanged += () => document.Title = workflow.Name;
            // Each new log entry selects the last row of lstOutput and scrolls it into view,
            // whatever log the list is currently bound to.
            workflow.Log.LogItemAdded += () =>
                                                {
                                                    lstOutput.SelectedIndex = lstOutput.Items.Count - 1;
                                                    lstOutput.ScrollIntoView(lstOutput.SelectedItem);
                                                };
            
            // Double-clicking a task opens its editor. EditTask returning true means the task
            // changed, and the workflow is flagged modified.
            document.TasksTree.MouseDoubleClick += (object sender, MouseButtonEventArgs e) =>
            {
                e.Handled = true;
                Automator.Tasks.Core.Task task = document.TasksTree.SelectedItem as Automator.Tasks.Core.Task;
                if (task != null)
                {
                    if (task.EditTask())
                    {
                        workflow.Modified = true;
                    }
                }
            };

            // shows the document into the docking manager
            document.Show(dockingManager);
            // Activation makes this tab the ActiveDocument, which is what the task and workflow
            // commands target.
            document.Activate();

            return document;
        }

        #endregion


        #region Start Page Document methods

        /// <summary>
        /// Keeps at most one start page: an existing one is activated and returned, otherwise one
        /// is built and shown.
        /// </summary>
        private StartPageDocument AddStartPageDocument()
        {
            // check existence
            foreach (AvalonDock.DocumentContent item in dockingManager.Documents)
            {
                if (item is StartPageDocument)
                {
                    item.Activate();
                    return item as StartPageDocument;
                }
            }

            // document creation
            StartPageDocument document = new StartPageDocument();
            document.IsFloatingAllowed = false;
            document.Title = "Start Page";

            // document content creation
            StartPage.StartPageContent content = new StartPage.StartPageContent();
            // The links use the same routed commands as the menus, so the class bindings from
            // RegisterCustomRoutedCommands handle them.
            content.NewSolutionLink.Command = AutomatorCommands.NewSolution;
            content.NewWorkflowLink.Command = AutomatorCommands.NewWorkflow;
            content.OpenSolutionLink.Command = AutomatorCommands.OpenSolution;
            content.OpenWorkflowLink.Command = AutomatorCommands.OpenWorkflow;
            content.SqlServerLink.Command = AutomatorCommands.SqlSettings;
            content.DocumentationLink.Command = AutomatorCommands.OnlineDocumentation;
            document.Content = content;

            // shows the document into the docking manager
            document.Show(dockingManager);
            document.Activate();

            return document;
        }

        #endregion


        #region Output Content management methods

        /// <summary>
        /// Chooses which log lstOutput shows: the solution log, the active workflow's log, or
        /// nothing. It runs on document switches and on output-target changes.
        /// </summary>
        private void DockingManager_ActiveDocumentChanged(object sender, EventArgs e)
        {
            // Nothing happens until lstOutput exists.
            if (lstOutput != null)
            {
                if (cmbOutputTargets.SelectedValue.Equals("Solution"))
                {
                    lstOutput.ItemsSource = solution.Log.Instance;
                }
                else if (cmbOutputTargets.SelectedValue.Equals("Workflow") && dockingManager.ActiveDocument is WorkflowDocument)
                {
                    lstOutput.ItemsSource = (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.Log.Instance;
                }
                else
                {
                    // Reached with the "Workflow" target when the active document is not a
                    // workflow, such as the start page, leaving the output list empty.
                    lstOutput.ItemsSource = null;
                }
                if (lstOutput.Items.Count > 0)
                {
                    // After rebinding, the list scrolls to its newest entry.
                    lstOutput.ScrollIntoView(lstOutput.Items[lstOutput.Items.Count - 1]);
                }
            }            
        }

        #endregion


        #region CommandManager methods

        /// <summary>
        /// Saves the solution when the solution pane is the active content, otherwise the active
        /// workflow tab, using SaveEntity's normal path.
        /// </summary>
        public void SaveCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            // saves solution
            if (dockingManager.ActiveContent is SolutionDocument)
            {
                SaveEntity(solution);
            }
            else if (dockingManager.ActiveDocument is WorkflowDocument)
            {
                SaveEntity((dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance);
            }
        }

        /// <summary>
        /// Same target choice as Save, but IsSaveAs always brings up the Save As dialog, even for
        /// entities that already have a location.
        /// </summary>
        public void SaveAsCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            if (dockingManager.ActiveContent is SolutionDocument)
            {
                SaveEntity(solution, IsSaveAs: true);
            }
            else if (dockingManager.ActiveDocument is WorkflowDocument)
            {
                SaveEntity((dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance, IsSaveAs: true);
            }
        }

        /// <summary>
        /// Workflows are saved before the solution. A workflow Save As sets its parent's Modified
        /// flag, and saving the solution last clears that flag again.
        /// </summary>
        public void SaveAllCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            // workflows save
            foreach (var item in solution.Workflows)
            {
                SaveEntity(item);
            }

            // solution save
            SaveEntity(solution);
        }

        /// <summary>
        /// Save and Save As are enabled for an active workflow tab or the solution pane, unless
        /// that entity's State is Executing.
        /// </summary>
        public void SaveCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            e.CanExecute = (dockingManager.ActiveDocument is WorkflowDocument && (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.State != EntityExecutingState.Executing)
                           ||
                           (dockingManager.ActiveContent is SolutionDocument && solution.State != EntityExecutingState.Executing);
        }

        /// <summary>
        /// Starts a new solution by emptying the existing object, but only after SaveChanges allows
        /// it. Choosing Cancel leaves everything as it was.
        /// </summary>
        public void NewSolutionCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            if (SaveChanges())
            {
                //clean workflows
                ObservableCollection<AvalonDock.DocumentContent> collectionToRemove = new ObservableCollection<AvalonDock.DocumentContent>();
                // Workflow tabs are gathered first and closed in a second loop, rather than being
                // closed while Documents is enumerated.
                foreach (var item in dockingManager.Documents)
                {
                    if (item is WorkflowDocument)
                    {
                        collectionToRemove.Add(item);
                    }
                }
                foreach (var item in collectionToRemove)
                {
                    item.Close();
                }

                solution.ClearWorkflows();
                solution.Log.Clear();
                // An empty FileName and a cleared Id mean the next plain save of the solution
                // takes SaveEntity's Save As path.
                solution.FileName = String.Empty;
                solution.ClearId();
                solution.Modified = false;
                Workflow.ResetInternalIndex();
            }
        }

        /// <summary>
        /// Opens a solution from a file or the database. It runs the NewSolution command, with its
        /// save prompt, before loading into the shared solution object.
        /// </summary>
        public void OpenSolutionCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            OpenWindow openWindow = new OpenWindow(DocumentTypes.Solution);
            openWindow.Owner = this;
            if (openWindow.ShowDialog().Value)
            {
                AutomatorCommands.NewSolution.Execute(null, null);
                // The dialog's radio buttons choose the source. A database load takes the Id, Name
                // and XmlData columns from the selected grid row.
                if (openWindow.rbFileSystem.IsChecked.Value)
                {
                    solution.Load(openWindow.edtFileName.Text);
                }
                else if (openWindow.rbDatabase.IsChecked.Value)
                {
                    DataRowView row = openWindow.gridEntities.SelectedItem as DataRowView;
                    // Guid.Parse throws FormatException if the Id column does not hold a valid
                    // GUID string.
                    solution.Load(Guid.Parse(row.Row["Id"].ToString()), row.Row["Name"].ToString(), row.Row["XmlData"].ToString());
                }
            }
        }

        public void NewWorkFlowCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            // The new workflow comes from solution.CreateWorkflow and opens at once as the active
            // tab.
            Workflow newWorkflow = solution.CreateWorkflow();
            AddWorkflowDocument(newWorkflow);
        }

        /// <summary>
        /// Runs the active workflow. The taskbar overlay, indeterminate progress and WaitForm busy
        /// flag are set before Run and cleared after it returns.
        /// </summary>
        public void RunWorkflowCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (dockingManager.ActiveDocument is WorkflowDocument)
            {
                taskbarInfo.Overlay = Resources["overlayRun"] as ImageSource;
                taskbarInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.Indeterminate;
                WaitForm.IsBusy = true;
                (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.Run();
                WaitForm.IsBusy = false;
                taskbarInfo.ProgressState = System.Windows.Shell.TaskbarItemProgressState.None;
                taskbarInfo.Overlay = null;
            }
        }

        /// <summary>
        /// Resets the active workflow; WorkflowCommandCanExecute gates it the same way as Run.
        /// </summary>
        public void ResetWorkflowCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (dockingManager.ActiveDocument is WorkflowDocument)
            {
                (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.Reset();
            }
        }

        /// <summary>
        /// Opens, or activates, a tab for the workflow selected in the solution tree.
        /// </summary>
        public void EditWorkflowCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (dockingManager.ActiveContent is SolutionDocument)
            {
                var item = (dockingManager.ActiveContent as SolutionDocument).WorkflowTree.SelectedItem;
                if (item is Runtime.Workflow)
                {
                    AddWorkflowDocument(item as Runtime.Workflow);
                }
            }
        }

        /// <summary>
        /// Removes a workflow from the solution without touching its stored copy. The target is the
        /// workflow selected in the solution tree or the active workflow tab. Any other active
        /// content makes this a no-op.
        /// </summary>
        public void RemoveWorkflowCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            Workflow workflowInSolution = null;
            if (dockingManager.ActiveContent is SolutionDocument)
            {
                var item = (dockingManager.ActiveContent as SolutionDocument).WorkflowTree.SelectedItem;
                if (item is Runtime.Workflow)
                {
                    workflowInSolution = item as Runtime.Workflow;
                }
            }
            else if (dockingManager.ActiveContent is WorkflowDocument)
            {
                workflowInSolution = (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance;
            }
            else
            {
                return;
            }

            if (workflowInSolution != null)
            {
                // The name shown to the user has the '*' modification marker stripped.
                MessageBoxResult result = MessageBox.Show(string.Format("Remove {0} from solution?", workflowInSolution.Name.Replace("*", string.Empty)), "Confirmation", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    ExecuteRemoveWorkflow(workflowInSolution);
                }
            }
        }

        /// <summary>
        /// Like Remove, but after removal it also deletes the stored copy: the database record or
        /// the file.
        /// </summary>
        public void DeleteWorkflowCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            Workflow workflowInSolution = null;
            if (dockingManager.ActiveContent is SolutionDocument)
            {
                var item = (dockingManager.ActiveContent as SolutionDocument).WorkflowTree.SelectedItem;
                if (item is Runtime.Workflow)
                {
                    workflowInSolution = item as Runtime.Workflow;
                }
            }
            else if (dockingManager.ActiveContent is WorkflowDocument)
            {
                workflowInSolution = (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance;
            }
            else
            {
                return;
            }

            if (workflowInSolution != null)
            {
                MessageBoxResult result = MessageBox.Show(string.Format("Delete {0} permanently?", workflowInSolution.Name.Replace("*", string.Empty)), "Confirmation", MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    ExecuteRemoveWorkflow(workflowInSolution);
                    // The stored copy is deleted only if the workflow really left
                    // solution.Workflows.
                    if (solution.Workflows.IndexOf(workflowInSolution) < 0) //only if has been removed
                    {
                        // SaveEntity gives an Id only to database saves and clears it for file
                        // saves. A non-empty Id therefore means a database record, and otherwise a
                        // non-empty FileName means a file on disk.
                        if (!workflowInSolution.Id.Equals(Guid.Empty))
		                {
                            DataAccess.Delete(workflowInSolution.Id);
		                }
                        else if(!string.IsNullOrEmpty(workflowInSolution.FileName))
                        {
                            File.Delete(workflowInSolution.FileName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens a workflow from a file or the database into a new workflow of the current
        /// solution, then shows it in a tab.
        /// </summary>
        public void OpenWorkflowCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            OpenWindow openWindow = new OpenWindow(DocumentTypes.Workflow);
            openWindow.Owner = this;
            if (openWindow.ShowDialog().Value)
            {
                WaitForm.IsBusy = true;
                // The finally block clears the busy flag even when loading or parsing throws.
                try
                {
                    DoEvents.Push();
                    Workflow newWorkflow = solution.CreateWorkflow();
                    if (openWindow.rbFileSystem.IsChecked.Value)
                    {
                        newWorkflow.Load(openWindow.edtFileName.Text);
                    }
                    else if (openWindow.rbDatabase.IsChecked.Value)
                    {
                        DataRowView row = openWindow.gridEntities.SelectedItem as DataRowView;
                        newWorkflow.Load(Guid.Parse(row.Row["Id"].ToString()), row.Row["Name"].ToString(), row.Row["XmlData"].ToString());
                    }
                    AddWorkflowDocument(newWorkflow);
                }
                finally
                {
                    WaitForm.IsBusy = false;
                }
            }
        }
        
        /// <summary>
        /// Closes every tab showing this workflow before removing it from the solution, so no tab
        /// is left bound to a workflow the solution no longer holds.
        /// </summary>
        private void ExecuteRemoveWorkflow(Workflow workflow)
        {
            // cleaning documents and documents template
            ObservableCollection<AvalonDock.DocumentContent> collectionToRemove = new ObservableCollection<AvalonDock.DocumentContent>();
            foreach (var item in dockingManager.Documents)
            {
                if (item is WorkflowDocument && (item as WorkflowDocument).WorkflowInstance.Equals(workflow))
                {
                    collectionToRemove.Add(item);
                }
            }
            foreach (var item in collectionToRemove)
            {
                item.Close();
            }
            // removes from collection
            solution.RemoveWorkflow(workflow);
        }

        /// <summary>
        /// Run and Reset need an active workflow tab that has at least one root task and is not
        /// Executing. An empty workflow disables both.
        /// </summary>
        public void WorkflowCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            e.CanExecute = dockingManager.ActiveDocument is WorkflowDocument &&
                           (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.Tasks.Count > 0 &&
                           (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.State != EntityExecutingState.Executing;
        }

        /// <summary>
        /// The solution-tree commands need the solution pane active with a Workflow selected.
        /// Selecting the solution root leaves them disabled.
        /// </summary>
        public void SolutionWorkflowCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            e.CanExecute = dockingManager.ActiveContent is SolutionDocument && (dockingManager.ActiveContent as SolutionDocument).WorkflowTree.Items.Count > 0 &&
                           (dockingManager.ActiveContent as SolutionDocument).WorkflowTree.SelectedItem != null && (dockingManager.ActiveContent as SolutionDocument).WorkflowTree.SelectedItem is Workflow;
        }

        /// <summary>
        /// Runs only the selected task: RunDependencies is set to false.
        /// </summary>
        public void RunTaskCommandExecuted(object sender, RoutedEventArgs e)
        {
            if (dockingManager.ActiveDocument is WorkflowDocument)
            {
                Automator.Tasks.Core.Task task = (dockingManager.ActiveDocument as WorkflowDocument).TasksTree.SelectedItem as Automator.Tasks.Core.Task;

                Automator.Tasks.Core.WorkflowExecutionContext context = new Automator.Tasks.Core.WorkflowExecutionContext();
                context.RunDependencies = false;

                // State is set to Completed once RunTask returns, which is the value the
                // CanExecute handlers compare against Executing.
                WaitForm.IsBusy = true;
                (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.RunTask(task, context);
                (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.State = EntityExecutingState.Completed;
                WaitForm.IsBusy = false;
            }
        }

        /// <summary>
        /// Same as RunTaskCommandExecuted, except that the context's RunDependencies is left at its
        /// default.
        /// </summary>
        public void RunTaskWithDependenciesCommandExecuted(object sender, RoutedEventArgs e)
        {
            if (dockingManager.ActiveDocument is WorkflowDocument)
            {
                Automator.Tasks.Core.Task task = (dockingManager.ActiveDocument as WorkflowDocument).TasksTree.SelectedItem as Automator.Tasks.Core.Task;

                Automator.Tasks.Core.WorkflowExecutionContext context = new Automator.Tasks.Core.WorkflowExecutionContext();

                WaitForm.IsBusy = true;
                (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.RunTask(task, context);
                (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.State = EntityExecutingState.Completed;
                WaitForm.IsBusy = false;
            }
        }

        /// <summary>
        /// Adds the task chosen in NewTask at the root of the active workflow. A null result,
        /// meaning no task was chosen, changes nothing.
        /// </summary>
        public void AddTaskCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            if (dockingManager.ActiveDocument is WorkflowDocument)
            {
                Automator.Tasks.Core.Task newTask = NewTask();
                if (newTask != null)
                {
                    (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.Tasks.Add(newTask);
                    (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.Modified = true;
                }
            }
        }

        public void AddTaskCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            e.CanExecute = dockingManager.ActiveDocument is WorkflowDocument;
        }

        /// <summary>
        /// Adds a new task as a dependency of the selected task. _isDragging is held true around
        /// the dialogs so that mouse moves in the meantime do not start a drag.
        /// </summary>
        public void AddDependencyCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            _isDragging = true;
            if (dockingManager.ActiveDocument is WorkflowDocument)
            {
                Automator.Tasks.Core.Task task = (dockingManager.ActiveDocument as WorkflowDocument).TasksTree.SelectedItem as Automator.Tasks.Core.Task;
                Automator.Tasks.Core.Task newDependency = NewTask();
                if (newDependency != null)
                {
                    task.AddDependency(newDependency);
                    (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.Modified = true;
                }
                
            }
            _isDragging = false;
        }

        /// <summary>
        /// Needs an active workflow tab and a selected Task whose CanHaveDependencies is true. The
        /// null check comes before the cast, so an empty selection never reaches the property.
        /// </summary>
        public void AddDependencyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            e.CanExecute = dockingManager.ActiveDocument is WorkflowDocument &&
                           (dockingManager.ActiveDocument as WorkflowDocument).TasksTree.SelectedItem != null &&
                           ((dockingManager.ActiveDocument as WorkflowDocument).TasksTree.SelectedItem as Automator.Tasks.Core.Task).CanHaveDependencies;
        }

        /// <summary>
        /// Opens the editor for the selected task and flags the workflow modified only when
        /// EditTask reports a change.
        /// </summary>
        public void EditTaskCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (dockingManager.ActiveDocument is WorkflowDocument)
            {
                if ((dockingManager.ActiveDocument as WorkflowDocument).TasksTree.SelectedItem != null)
                {
                    if (((dockingManager.ActiveDocument as WorkflowDocument).TasksTree.SelectedItem as Automator.Tasks.Core.Task).EditTask())
                    {
                        (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.Modified = true;
                    }
                }
            }
        }

        /// <summary>
        /// After confirmation, the selected task is removed from its parent or from the workflow
        /// root, and its dependent tasks go with it. The prompt mentions dependencies only when
        /// DependentTasks is non-empty.
        /// </summary>
        public void DeleteTaskCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (dockingManager.ActiveDocument is WorkflowDocument)
            {
                Automator.Tasks.Core.Task task = (dockingManager.ActiveDocument as WorkflowDocument).TasksTree.SelectedItem as Automator.Tasks.Core.Task;
                if (MessageBox.Show(task.DependentTasks.Count > 0 ? "Are you sure to delete selected Task with all its dependencies?" : "Are you sure to delete selected Task?", "Delete Task", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    if (task.ParentTask != null)
                    {
                        task.ParentTask.RemoveDependency(task);
                    }
                    else
                    {
                        if (dockingManager.ActiveDocument is WorkflowDocument)
                        {
                            (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.Tasks.Remove(task);
                        }
                    }
                    (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.Modified = true;
                }                
            }
        }

        /// <summary>
        /// Both move handlers pass the active tab's selected task and workflow to MoveTask.
        /// TaskCommandCanExecute guarantees those exist.
        /// </summary>
        public void MoveTaskUpCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            MoveTask((dockingManager.ActiveDocument as WorkflowDocument).TasksTree.SelectedItem as Automator.Tasks.Core.Task, MoveTaskDirection.Up, (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance);
        }

        public void MoveTaskDownCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            MoveTask((dockingManager.ActiveDocument as WorkflowDocument).TasksTree.SelectedItem as Automator.Tasks.Core.Task, MoveTaskDirection.Down, (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance);
        }

        /// <summary>
        /// Cut detaches the task and puts the task object itself on the clipboard, unlike Copy,
        /// which stores a clone.
        /// </summary>
        public void CutTaskCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;

            Automator.Tasks.Core.Task task = (dockingManager.ActiveDocument as WorkflowDocument).TasksTree.SelectedItem as Automator.Tasks.Core.Task;
            if (task.ParentTask != null)
            {
                task.ParentTask.RemoveDependency(task);
            }
            else
            {
                if (dockingManager.ActiveDocument is WorkflowDocument)
                {
                    (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.Tasks.Remove(task);
                }
            }
            // The parent link is cleared so that a pasted or dragged copy of the cut task is not
            // treated as still belonging to its old parent.
            task.ParentTask = null;
            TaskClipboard.Add(task);

            (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.Modified = true;
        }

        public void CopyTaskCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            Automator.Tasks.Core.Task task = (dockingManager.ActiveDocument as WorkflowDocument).TasksTree.SelectedItem as Automator.Tasks.Core.Task;
            // A clone goes to the clipboard, so the original task stays where it is in the tree.
            TaskClipboard.Add(task.Clone());
        }

        public void PasteTaskCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            // Paste needs an active workflow tab and at least one clipboard entry.
            e.CanExecute = dockingManager.ActiveDocument is WorkflowDocument && TaskClipboard.Instance.Count > 0;
        }

        public void PasteTaskCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            // Paste always uses the first clipboard entry; double-clicking in the clipboard list
            // pastes any other one.
            TaskClipboard.Paste(TaskClipboard.Instance[0], (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance);
        }

        /// <summary>
        /// Moves a task one place among its siblings, either the workflow's root list or its
        /// parent's DependentTasks, clamping at both ends. For example, with three root tasks,
        /// moving index 2 down gives 3, which is clamped to 2. That equals the old index, so
        /// nothing moves and Modified is not set; moving index 0 up gives -1, which is clamped to
        /// 0, likewise a no-op.
        /// </summary>
        private void MoveTask(Automator.Tasks.Core.Task task, MoveTaskDirection direction, Workflow workflow)
        {
            Automator.Tasks.Core.Task parent = task.ParentTask;

            int newIndex = parent == null ? workflow.Tasks.IndexOf(task) : parent.DependentTasks.IndexOf(task);
            int oldIndex = newIndex;
            switch (direction)
            {
                case MoveTaskDirection.Up:
                    newIndex--;
                    if (newIndex < 0)
                    {
                        newIndex = 0;
                    }
                    break;
                case MoveTaskDirection.Down:
                    newIndex++;
                    if (parent == null && newIndex > workflow.Tasks.Count - 1)
                    {
                        newIndex = workflow.Tasks.Count - 1;
                    }
                    if (parent != null && newIndex > parent.DependentTasks.Count - 1)
                    {
                        newIndex = parent.DependentTasks.Count - 1;
                    }
                    break;
                default:
                    break;
            }

            // Only a real change moves anything and marks the workflow modified.
            if (newIndex != oldIndex)
            {
                if (parent != null)
                {
                    parent.MoveDependency(oldIndex, newIndex);
                }
                else
                {
                    workflow.Tasks.Move(oldIndex, newIndex);
                }
                workflow.Modified = true;
            }
        }

        /// <summary>
        /// Shared by most task commands: an active workflow tab with a selected task and a workflow
        /// that is not Executing.
        /// </summary>
        public void TaskCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            e.CanExecute = dockingManager.ActiveDocument is WorkflowDocument && (dockingManager.ActiveDocument as WorkflowDocument).TasksTree.SelectedItem != null && (dockingManager.ActiveDocument as WorkflowDocument).WorkflowInstance.State != EntityExecutingState.Executing;
        }

        /// <summary>
        /// Shows the New Task Window and returns selected task
        /// </summary>
        /// <returns>Selected Task</returns>
        private Automator.Tasks.Core.Task NewTask()
        {
            NewTaskWindow newTaskWindow = new NewTaskWindow();
            newTaskWindow.Owner = Application.Current.MainWindow;
            newTaskWindow.ShowDialog();
            // ResultTask is null when the dialog ends without a choice, and the method then
            // returns null.
            if (newTaskWindow.ResultTask != null)
            {
                Automator.Tasks.Core.Task task = newTaskWindow.ResultTask;
                // The result of EditTask is not checked, so the new task is returned whether or
                // not its editor was confirmed.
                task.EditTask();
                return task;
            }
            return null;
        }

        /// <summary>
        /// Shows the About dialog modally, owned by this window.
        /// </summary>
        public void AboutAutomatorCommandExecuted(object sender, RoutedEventArgs e)
        {
            AboutWindow aboutWindow = new AboutWindow();
            aboutWindow.Owner = this;
            aboutWindow.ShowDialog();
        }

        /// <summary>
        /// This handler and the next open project web pages through the shell.
        /// </summary>
        public void ProjectPageCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            Process.Start(new ProcessStartInfo("http://taskrunner.example"));
        }

        public void OnlineDocumentationCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            Process.Start(new ProcessStartInfo("http://taskrunner.example/documentation"));
        }

        /// <summary>
        /// The View handlers bring a pane back into the docking manager, for example after the user
        /// closed it.
        /// </summary>
        public void ViewOutputCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            outputContent.Show(dockingManager);
        }

        public void ViewSolutionCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            solutionContent.Show(dockingManager);
        }

        public void ViewStartPageCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // Goes through AddStartPageDocument, so an open start page is activated rather than
            // duplicated.
            AddStartPageDocument();
        }

        public void ViewClipboardCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            clipboardContent.Show(dockingManager);
        }

        /// <summary>
        /// Seeds the wizard with the current connection string. Only a confirmed wizard replaces
        /// the setting, which is then saved at once.
        /// </summary>
        public void SqlSettingsCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DbWizard sqlWizard = new DbWizard(Settings.SqlConnectionString);
            sqlWizard.Owner = this;
            if (sqlWizard.ShowDialog().Value)
            {
                Settings.SqlConnectionString = sqlWizard.Result;
                Settings.SaveSettings();
            }
        }

        /// <summary>
        /// Same pattern as SqlSettingsCommandExecuted, for the proxy setting.
        /// </summary>
        public void ProxySettingsCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            ProxyWizard proxyWizard = new ProxyWizard(Settings.Proxy);
            proxyWizard.Owner = this;
            if (proxyWizard.ShowDialog().Value)
            {
                Settings.Proxy = proxyWizard.Result;
                Settings.SaveSettings();
            }
        }

        /// <summary>
        /// Class-level bindings for every command this window handles. A binding registered without
        /// a CanExecute handler is enabled whenever the command reaches this window.
        /// </summary>
        private void RegisterCustomRoutedCommands()
        {
            #region Command Bindings registrations

            // Save and Save As share one CanExecute rule, so both are enabled and disabled
            // together.
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(ApplicationCommands.Save, SaveCommandExecuted, SaveCommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(ApplicationCommands.SaveAs, SaveAsCommandExecuted, SaveCommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.SaveAll, SaveAllCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.NewSolution, NewSolutionCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.OpenSolution, OpenSolutionCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.NewWorkflow, NewWorkFlowCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.RunWorkflow, RunWorkflowCommandExecuted, WorkflowCommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.ResetWorkflow, ResetWorkflowCommandExecuted, WorkflowCommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.EditWorkflow, EditWorkflowCommandExecuted, SolutionWorkflowCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.RemoveWorkflow, RemoveWorkflowCommandExecuted, SolutionWorkflowCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.DeleteWorkflow, DeleteWorkflowCommandExecuted, SolutionWorkflowCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.OpenWorkflow, OpenWorkflowCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.RunTask, RunTaskCommandExecuted, TaskCommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.RunTaskWithDependencies, RunTaskWithDependenciesCommandExecuted, TaskCommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.AddTask, AddTaskCommandExecuted, AddTaskCommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.AddDependency, AddDependencyCommandExecuted, AddDependencyCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.EditTask, EditTaskCommandExecuted, TaskCommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.DeleteTask, DeleteTaskCommandExecuted, TaskCommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.MoveTaskUp, MoveTaskUpCommandExecuted, TaskCommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.MoveTaskDown, MoveTaskDownCommandExecuted, TaskCommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.Cut, CutTaskCommandExecuted, TaskCommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.Copy, CopyTaskCommandExecuted, TaskCommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.Paste, PasteTaskCommandExecuted, PasteTaskCommandCanExecute));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.About, AboutAutomatorCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.ProjectPage, ProjectPageCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.OnlineDocumentation, OnlineDocumentationCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.ViewOutput, ViewOutputCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.ViewSolution, ViewSolutionCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.ViewStartPage, ViewStartPageCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.ViewClipboard, ViewClipboardCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.SqlSettings, SqlSettingsCommandExecuted));
            CommandManager.RegisterClassCommandBinding(typeof(MainWindow), new CommandBinding(AutomatorCommands.ProxySettings, ProxySettingsCommandExecuted));

            #endregion
        }

        /// <summary>
        /// Writes an entity to a file or to the database. With IsSaveAs, or when no location is
        /// known, it asks the user where to save. Any exception is logged to the entity's own log
        /// instead of being thrown.
        /// </summary>
        private void SaveEntity(RuntimeEntity entity, bool IsSaveAs = false)
        {
            try
            {
                if (IsSaveAs)
                {
                    // Any entity that is neither a Workflow nor a Solution keeps the Workflow
                    // document type.
                    DocumentTypes documentType = DocumentTypes.Workflow;
                    if (entity is Workflow)
                    {
                        documentType = DocumentTypes.Workflow;
                    }
                    else if (entity is Solution)
                    {
                        documentType = DocumentTypes.Solution;
                    }

                    SaveWindow saveAsWindow = new SaveWindow(documentType, entity.Name.Replace("*", string.Empty));
                    saveAsWindow.Owner = this;
                    if (saveAsWindow.ShowDialog().Value)
                    {
                        if (saveAsWindow.rbFileSystem.IsChecked.Value) // save on filesystem
                        {
                            // A file save clears the Id, so later plain saves go to FileName
                            // rather than to the database.
                            entity.ClearId();
                            entity.FileName = saveAsWindow.edtFileName.Text;
                            entity.Serialize().Save(entity.FileName);
                            entity.Modified = false;
                        }
                        else if (saveAsWindow.rbDatabase.IsChecked.Value) // save to db
                        {
                            // A database save creates an Id and keeps the entered name in
                            // FileName. The serialized text is inserted together with the document
                            // type's name.
                            entity.CreateId();
                            entity.FileName = saveAsWindow.edtDatabaseName.Text;
                            DataAccess.Insert(entity.Id, entity.FileName, entity.Serialize().ToString(), documentType.ToString());
                            entity.Modified = false;
                        }

                        // Giving a workflow a new location counts as a change to its solution, so
                        // the parent is flagged modified.
                        if (entity is Workflow)
                        {
                            (entity as Workflow).Parent.Modified = true;
                        }
                    }
                }
                else
                {
                    // A plain save prefers the database when there is an Id, then the file name,
                    // and falls back to Save As when neither is set.
                    if (entity.Id != Guid.Empty)
                    {
                        if (DataAccess.CheckExists(entity.Id))
                        {
                            DataAccess.Update(entity.Id, entity.Serialize().ToString());
                            entity.Modified = false;
                        }
                        else
                        {
                            // An Id whose record no longer exists in the database falls back to a
                            // Save As dialog.
                            SaveEntity(entity, true);
                        }
                    }
                    else if (!string.IsNullOrEmpty(entity.FileName))
                    {
                        entity.Serialize().Save(entity.FileName);
                        entity.Modified = false;
                    }
                    else
                    {
                        SaveEntity(entity, true);
                        // The recursive call has already reset the name, so this returns instead
                        // of doing it twice.
                        return;
                    }
                }

                // removes unused '*' for modified documents
                entity.Name = string.Empty;
            }
            catch (Exception exc)
            {
                // Errors from the dialogs, files or database end up in the entity's log. Steps
                // taken before the failure, such as a new FileName or Id, are not rolled back.
                entity.Log.AddLog(LogMessageType.Error, exc.Message);
            }
        }

        #endregion

    }
}
