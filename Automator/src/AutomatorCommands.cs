/*
 * Defines the application's shared routed UI commands, each a single static instance with a menu
 * label, a command name, MainWindow as owner type and, for most, a default keyboard gesture.
 * Invoking one of these only raises routed CanExecute and Executed events. The work is done by
 * whichever CommandBindings up the element tree match these exact instances, so code must
 * reference the static fields rather than create new commands. The third KeyGesture argument is
 * the text that menus show beside the label.
 */
using System.Windows.Input;

namespace Automator
{
 public static class AutomatorCommands
{
 #region Region Properties

 /// <summary>
 /// Ctrl+Shift+S matches only with both modifiers held, because a KeyGesture compares its exact
 /// modifier set, so a plain Ctrl+S binding elsewhere would not trigger this.
 /// </summary>
 public static readonly RoutedUICommand SaveAll = new RoutedUICommand("Save All", "SaveAllCommand", typeof(MainWindow), new InputGestureCollection{ new KeyGesture(Key.S, ModifierKeys.Control | ModifierKeys.Shift, "Ctrl+Shift+S") });

 // Workflow
 public static readonly RoutedUICommand NewWorkflow = new RoutedUICommand("New Workflow", "NewWorkflowCommand", typeof(MainWindow), new InputGestureCollection { new KeyGesture(Key.N, ModifierKeys.Control, "Ctrl+N") });
 /// <summary>
 /// Edit, Remove and Delete Workflow have no gestures, so they run only from elements that
 /// reference them, such as menu items or buttons.
 /// </summary>
 public static readonly RoutedUICommand EditWorkflow = new RoutedUICommand("Edit Workflow", "EditWorkflowCommand", typeof(MainWindow));
 public static readonly RoutedUICommand RemoveWorkflow = new RoutedUICommand("Remove Workflow", "RemoveWorkflowCommand", typeof(MainWindow));
 public static readonly RoutedUICommand DeleteWorkflow = new RoutedUICommand("Delete Workflow", "DeleteWorkflowCommand", typeof(MainWindow));
 /// <summary>
 /// ModifierKeys.None means only an unmodified F5 matches, while Ctrl+F2 below is likewise distinct
 /// from plain F2.
 /// </summary>
 public static readonly RoutedUICommand RunWorkflow = new RoutedUICommand("Run Workflow", "RunWorkflowCommand", typeof(MainWindow), new InputGestureCollection { new KeyGesture(Key.F5, ModifierKeys.None, "F5") });
 public static readonly RoutedUICommand ResetWorkflow = new RoutedUICommand("Reset Workflow", "ResetWorkflowCommand", typeof(MainWindow), new InputGestureCollection { new KeyGesture(Key.F2, ModifierKeys.Control, "Ctrl+F2") });
 public static readonly RoutedUICommand OpenWorkflow = new RoutedUICommand("Open Workflow", "OpenWorkflowCommand", typeof(MainWindow), new InputGestureCollection { new KeyGesture(Key.O, ModifierKeys.Control, "Ctrl+O") });

 // Solution
 public static readonly RoutedUICommand NewSolution = new RoutedUICommand("New Solution", "NewSolutionCommand", typeof(MainWindow), new InputGestureCollection { new KeyGesture(Key.N, ModifierKeys.Control | ModifierKeys.Shift, "Ctrl+Shift+N") });
 /// <summary>
 /// Ctrl+Shift+O opens a solution while Ctrl+O opens a workflow, and New pairs the same way on the
 /// N key.
 /// </summary>
 public static readonly RoutedUICommand OpenSolution = new RoutedUICommand("Open Solution", "OpenSolutionCommand", typeof(MainWindow), new InputGestureCollection { new KeyGesture(Key.O, ModifierKeys.Control | ModifierKeys.Shift, "Ctrl+Shift+O") });

 // Task Commands
 public static readonly RoutedUICommand AddTask = new RoutedUICommand("Add Task", "AddTaskCommand", typeof(MainWindow), new InputGestureCollection { new KeyGesture(Key.Insert, ModifierKeys.Control, "Ctrl+Ins") });
 /// <summary>
 /// Adding Shift to Ctrl+Ins separates adding a dependent task from adding a plain task.
 /// </summary>
 public static readonly RoutedUICommand AddDependency = new RoutedUICommand("Add Dependent Task", "AddDependencyCommand", typeof(MainWindow), new InputGestureCollection { new KeyGesture(Key.Insert, ModifierKeys.Control | ModifierKeys.Shift, "Ctrl+Shift+Ins") });
 public static readonly RoutedUICommand EditTask = new RoutedUICommand("Edit Task", "EditTaskCommand", typeof(MainWindow));
 public static readonly RoutedUICommand DeleteTask = new RoutedUICommand("Delete Task", "DeleteTaskCommand", typeof(MainWindow), new InputGestureCollection { new KeyGesture(Key.Delete, ModifierKeys.None, "Del") });
 /// <summary>
 /// F10 runs one task and F11 runs it together with its dependencies, and neither key takes a
 /// modifier.
 /// </summary>
 public static readonly RoutedUICommand RunTask = new RoutedUICommand("Run Task", "RunTaskCommand", typeof(MainWindow), new InputGestureCollection { new KeyGesture(Key.F10, ModifierKeys.None, "F10") });
 public static readonly RoutedUICommand RunTaskWithDependencies = new RoutedUICommand("Run Task With Dependencies", "RunTaskWithDependenciesCommand", typeof(MainWindow), new InputGestureCollection { new KeyGesture(Key.F11, ModifierKeys.None, "F11") });
 public static readonly RoutedUICommand MoveTaskUp = new RoutedUICommand("Move Task Prior", "MoveTaskUpCommand", typeof(MainWindow));
 public static readonly RoutedUICommand MoveTaskDown = new RoutedUICommand("Move Task Next", "MoveTaskDownCommand", typeof(MainWindow));
 /// <summary>
 /// Cut, Copy and Paste reuse the standard Ctrl+X, Ctrl+C and Ctrl+V keys, but they are objects
 /// separate from ApplicationCommands.Cut, Copy and Paste, so bindings for those built-in commands
 /// never handle these.
 /// </summary>
 public static readonly RoutedUICommand Cut = new RoutedUICommand("Cut Task", "CutTaskCommand", typeof(MainWindow), new InputGestureCollection { new KeyGesture(Key.X, ModifierKeys.Control, "Ctrl+X") });
 public static readonly RoutedUICommand Copy = new RoutedUICommand("Copy Task", "CopyTaskCommand", typeof(MainWindow), new InputGestureCollection { new KeyGesture(Key.C, ModifierKeys.Control, "Ctrl+C") });
 public static readonly RoutedUICommand Paste = new RoutedUICommand("Paste Task", "PasteTaskCommand", typeof(MainWindow), new InputGestureCollection { new KeyGesture(Key.V, ModifierKeys.Control, "Ctrl+V") });

 /// <summary>
 /// The help and view commands have no gestures, except Solution Explorer on F7.
 /// </summary>
 public static readonly RoutedUICommand About = new RoutedUICommand("About Automator", "AboutAutomatorCommand", typeof(MainWindow));
 public static readonly RoutedUICommand ProjectPage = new RoutedUICommand("Automator at CodePlex.com", "ProjectPageCommand", typeof(MainWindow));
 public static readonly RoutedUICommand OnlineDocumentation = new RoutedUICommand("Online Documentation", "OnlineDocumentationCommand", typeof(MainWindow));
 public static readonly RoutedUICommand ViewStartPage = new RoutedUICommand("Start Page", "ViewStartPageCommand", typeof(MainWindow));
 public static readonly RoutedUICommand ViewOutput = new RoutedUICommand("Output", "ViewOutputCommand", typeof(MainWindow));
 public static readonly RoutedUICommand ViewSolution = new RoutedUICommand("Solution Explorer", "ViewSolutionCommand", typeof(MainWindow), new InputGestureCollection { new KeyGesture(Key.F7, ModifierKeys.None, "F7") });
 public static readonly RoutedUICommand ViewClipboard = new RoutedUICommand("Task Clipboard", "ViewClipboardCommand", typeof(MainWindow));

 // SQL Server Connection
 public static readonly RoutedUICommand SqlSettings = new RoutedUICommand("SQL Server Connection", "SqlSettingsCommand", typeof(MainWindow));
 public static readonly RoutedUICommand ProxySettings = new RoutedUICommand("Proxy", "ProxySettingsCommand", typeof(MainWindow));
 #endregion Region Properties
}
}
