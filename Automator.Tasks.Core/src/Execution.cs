using System;

namespace Automator.Tasks.Core
{
    /// <summary>
    /// A task that does something when its workflow runs.
    /// </summary>
    public interface ITaskExecutable
    {
        /// <summary>
        /// Runs the task.
        /// </summary>
        /// <param name="context">The context shared by the tasks of one run.</param>
        void Execute(WorkflowExecutionContext context);
    }

    /// <summary>
    /// What the tasks of one run share.
    /// </summary>
    public class WorkflowExecutionContext
    {
        /// <summary>
        /// Whether the dependents of a task run after it.
        /// </summary>
        public bool RunDependencies { get; set; } = true;

        /// <summary>
        /// The choice of the last Switch task, compared by Switch Result tasks.
        /// </summary>
        public object Argument { get; set; }

        /// <summary>
        /// The result of the last Script task, handed to the next one.
        /// </summary>
        public object Result { get; set; }

        /// <summary>
        /// Gives the value as text with its %NAME% environment variables expanded; empty text for null.
        /// </summary>
        public string DereferenceVariables(object value)
        {
            return value == null ? string.Empty : Environment.ExpandEnvironmentVariables(value.ToString());
        }
    }

    /// <summary>
    /// Hands a task and its run's context to the thread that executes it.
    /// </summary>
    public class TaskThreadingContext
    {
        public TaskThreadingContext(Task task, WorkflowExecutionContext context)
        {
            Task = task;
            ExecutionContext = context;
        }

        public Task Task { get; private set; }

        public WorkflowExecutionContext ExecutionContext { get; private set; }
    }

    /// <summary>
    /// The task failed.
    /// </summary>
    public class TaskExecutionException : Exception
    {
        public TaskExecutionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The task's condition is not met, so the tasks that depend on it do not run; this is no failure.
    /// </summary>
    public class TaskConditionException : Exception
    {
        public TaskConditionException(string message)
            : base(message)
        {
        }
    }
}
