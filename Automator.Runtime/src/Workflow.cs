using System;
using System.Windows;
using Microsoft.JScript;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Automator.Runtime.Classes;
using Automator.Tasks.Core;

namespace Automator.Runtime
{
    public delegate void FileNameChangedHandler();
    public delegate void LogItemAddedHandler();
    public delegate void ModifiedChangedHandler();
	
	/// <summary>
	/// Type of message in the log.
	/// </summary>
	public enum LogMessageType:int
	{
		/// <summary>
		/// Some information message.
		/// </summary>
		Info,
		/// <summary>
		/// A message containing info about some error.
		/// </summary>
		Error,
		/// <summary>
		/// Messages containing info about any kind of warning.
		/// </summary>
		Warning,
		/// <summary>
		/// Application message.
		/// </summary>
		Application,
		/// <summary>
		/// Some ok message.
		/// </summary>
		Ok,
		Run
	};

    /// <summary>
    /// A tree of tasks that runs as one.
    /// </summary>
    public sealed class Workflow : RuntimeEntity
    {
        private static int _internalIndex;
        private readonly int _index;
        private readonly TaskCollection _tasks = new TaskCollection();

        public Workflow()
        {
            _index = ++_internalIndex;
            if (XmlValidation.WorkflowSchema != null)
                XSDSchema = XmlValidation.WorkflowSchema;
            else Log.AddLog(LogMessageType.Warning, "Could not load Workflow XSD schema");
            FileFormatCommentString = "Automator Workflow File, Format Version ";
        }

        /// <summary>
        /// Names the next new workflow Workflow1 again.
        /// </summary>
        public static void ResetInternalIndex()
        {
            _internalIndex = 0;
        }

        /// <summary>
        /// WorkflowN while unsaved, the name in the database, or the file name; "*" when modified.
        /// </summary>
        public override string Name
        {
            get
            {
                string name = !Id.Equals(Guid.Empty) ? FileName
                    : String.IsNullOrEmpty(FileName) ? "Workflow" + _index : Path.GetFileName(FileName);
                return Modified ? name + "*" : name;
            }
        }

        public Solution Parent { get; set; }

        /// <summary>
        /// The top tasks of the workflow.
        /// </summary>
        public TaskCollection Tasks
        {
            get { return _tasks; }
        }

        public override XDocument Serialize()
        {
            XML = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XComment(string.Format("{0}{1}", FileFormatCommentString, XmlValidation.CurrentFormatVersion)),
                new XElement(XmlValidation.WorkflowNamespace + "Workflow", new XAttribute("Id", Id.ToString()),
                    new XElement(XmlValidation.WorkflowNamespace + "Tasks", from t in Tasks select SerializeTask(t))));
            return XML;
        }

        private static XElement SerializeTask(Task task)
        {
            return new XElement(XmlValidation.WorkflowNamespace + "Task",
                new XAttribute("Type", task.GetType().FullName), new XAttribute("IsActive", task.IsActive),
                from a in task.Attributes
                select new XElement(XmlValidation.WorkflowNamespace + "Attribute", new XAttribute("Key", a.Key), a.Value),
                from t in task.DependentTasks select SerializeTask(t));
        }

        protected override void Deserialize()
        {
            base.Deserialize();
            _tasks.Clear();
            try
            {
                foreach (XElement element in XML.Root.Element(XmlValidation.WorkflowNamespace + "Tasks").Elements())
                {
                    try
                    {
                        _tasks.Add(DeserializeTask(element));
                    }
                    catch (Exception ex) { Log.AddLog(LogMessageType.Error, ex.Message); }
                }
            }
            catch (Exception ex) { Log.AddLog(LogMessageType.Error, ex.Message); }
        }

        private static Task DeserializeTask(XElement element)
        {
            Task task = (Task)Activator.CreateInstance(FindTaskType((string)element.Attribute("Type")));
            task.IsActive = (bool)element.Attribute("IsActive");
            foreach (XElement attribute in element.Elements(XmlValidation.WorkflowNamespace + "Attribute"))
            {
                task.Attributes[(string)attribute.Attribute("Key")].Value = attribute.Value;
            }
            foreach (XElement dependent in element.Elements(XmlValidation.WorkflowNamespace + "Task"))
            {
                task.AddDependency(DeserializeTask(dependent));
            }
            return task;
        }

        /// <summary>
        /// Finds a task type in Automator.Tasks.dll beside the program or in an add-in assembly.
        /// </summary>
        private static Type FindTaskType(string typeName)
        {
            IEnumerable<string> files = new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Automator.Tasks.dll") };
            if (Directory.Exists(Environment.addinsDir))
                files = files.Concat(Directory.EnumerateFiles(Environment.addinsDir, "*.dll", SearchOption.AllDirectories));
            foreach (string file in files)
            {
                try
                {
                    Type type = Assembly.LoadFrom(file).GetType(typeName);
                    if (type != null) return type;
                }
                catch (BadImageFormatException) { }
            }
            throw new TypeLoadException(string.Format("Task type not found: {0}", typeName));
        }

        /// <summary>
        /// Runs every top task, with its dependents, in one context.
        /// </summary>
        public void Run()
        {
            State = EntityExecutingState.Executing;
            Log.AddLog(LogMessageType.Run, string.Format("Running {0}", Name.Replace("*", string.Empty)));
            WorkflowExecutionContext context = new WorkflowExecutionContext();
            foreach (Task task in Tasks)
            {
                RunTask(task, context);
            }
            if (State == EntityExecutingState.Error)
            {
                Log.AddLog(LogMessageType.Error, "Workflow completed with errors");
            }
            else
            {
                State = EntityExecutingState.Completed;
                Log.AddLog(LogMessageType.Ok, "Workflow completed");
            }
        }

        /// <summary>
        /// Runs a task and, when the context says so, its dependents. An inactive task is passed
        /// over with its dependents; a task whose condition is not met or that fails stops its
        /// branch, and a failure leaves the workflow in Error.
        /// </summary>
        public void RunTask(Task task, WorkflowExecutionContext context)
        {
            if (!task.IsActive) return;
            ITaskExecutable executable = task as ITaskExecutable;
            if (executable != null)
            {
                try
                {
                    executable.Execute(context);
                    Log.AddLog(LogMessageType.Ok, string.Format("{0}: {1}", task.Title, task.CommandText));
                }
                catch (TaskConditionException ex)
                {
                    Log.AddLog(LogMessageType.Info, string.Format("{0}: {1}", task.Title, ex.Message));
                    return;
                }
                catch (Exception ex)
                {
                    Log.AddLog(LogMessageType.Error, string.Format("{0}: {1}", task.Title, ex.Message));
                    State = EntityExecutingState.Error;
                    return;
                }
            }
            if (context.RunDependencies)
            {
                foreach (Task dependent in task.DependentTasks)
                {
                    RunTask(dependent, context);
                }
            }
        }

        /// <summary>
        /// Makes the workflow ready to run again, with an empty log.
        /// </summary>
        public void Reset()
        {
            State = EntityExecutingState.Ready;
            Log.Clear();
        }
    }
}
