using System.Collections.ObjectModel;

namespace Automator.Tasks.Core
{
    /// <summary>
    /// One named value of a task, saved with the workflow.
    /// </summary>
    public class TaskAttributeDefinition
    {
        /// <summary>
        /// The attribute's name.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// The attribute's value.
        /// </summary>
        public object Value { get; set; }
    }

    /// <summary>
    /// The attributes of a task, reached by their key.
    /// </summary>
    public class TaskAttributeCollection : KeyedCollection<string, TaskAttributeDefinition>
    {
        protected override string GetKeyForItem(TaskAttributeDefinition item)
        {
            return item.Key;
        }
    }
}
