using System.Collections.ObjectModel;

namespace Automator.Tasks.Core
{
    /// <summary>
    /// An observable list of tasks: the top tasks of a workflow or the dependents of a task.
    /// </summary>
    public class TaskCollection : ObservableCollection<Task>
    {
    }

    /// <summary>
    /// A read-only view of a task list.
    /// </summary>
    public class ReadOnlyTaskCollection : ReadOnlyObservableCollection<Task>
    {
        public ReadOnlyTaskCollection(TaskCollection collection)
            : base(collection)
        {
        }
    }
}
