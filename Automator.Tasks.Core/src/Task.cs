using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Media;
using Automator.Interfaces;

namespace Automator.Tasks.Core
{
    /// <summary>
    /// A step of a workflow. A task may hold dependent tasks, which run after it.
    /// </summary>
    public abstract class Task : ICommandable, INotifyPropertyChanged
    {
        #region Fields

        private string _title;
        private string _description;
        private ImageSource _taskImage;
        private bool _isActive = true;
        private bool _isEnabled = true;
        private readonly TaskCollection _dependentTasks = new TaskCollection();
        private readonly TaskAttributeCollection _attributes = new TaskAttributeCollection();

        #endregion

        #region Properties

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The task's name.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; OnPropertyChanged("Title"); }
        }

        /// <summary>
        /// What the task does.
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; OnPropertyChanged("Description"); }
        }

        /// <summary>
        /// The task's icon.
        /// </summary>
        public ImageSource TaskImage
        {
            get { return _taskImage; }
            set { _taskImage = value; OnPropertyChanged("TaskImage"); }
        }

        /// <summary>
        /// Whether the task runs; an inactive task is passed over with its dependents.
        /// </summary>
        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; OnPropertyChanged("IsActive"); }
        }

        /// <summary>
        /// Whether the user may switch the task on and off.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; OnPropertyChanged("IsEnabled"); }
        }

        /// <summary>
        /// Whether the task may hold dependent tasks.
        /// </summary>
        public bool CanHaveDependencies { get; set; } = true;

        /// <summary>
        /// The kind of object the task gives as its result.
        /// </summary>
        public string OutputObject { get; set; }

        /// <summary>
        /// The task's settings, saved with the workflow.
        /// </summary>
        public TaskAttributeCollection Attributes
        {
            get { return _attributes; }
        }

        /// <summary>
        /// The task this one depends on, or null for a top task of the workflow.
        /// </summary>
        public Task ParentTask { get; set; }

        /// <summary>
        /// The tasks that run after this one.
        /// </summary>
        public TaskCollection DependentTasks
        {
            get { return _dependentTasks; }
        }

        /// <summary>
        /// The file name of the assembly that holds the task.
        /// </summary>
        public string AssemblyFileName
        {
            get { return Path.GetFileName(GetType().Assembly.Location); }
        }

        #region ICommandable Members

        /// <summary>
        /// The text that the tree shows beside the title. Setting it only tells the tree to read it
        /// again.
        /// </summary>
        public virtual string CommandText
        {
            get { return string.Empty; }
            set { OnPropertyChanged("CommandText"); }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Shows the task's edit dialog.
        /// </summary>
        /// <returns>true when the task was changed</returns>
        public virtual bool EditTask()
        {
            return false;
        }

        public void AddDependency(Task task)
        {
            task.ParentTask = this;
            _dependentTasks.Add(task);
        }

        public void RemoveDependency(Task task)
        {
            if (_dependentTasks.Remove(task))
            {
                task.ParentTask = null;
            }
        }

        public void MoveDependency(int oldIndex, int newIndex)
        {
            _dependentTasks.Move(oldIndex, newIndex);
        }

        /// <summary>
        /// A deep copy: a task of the same type with the same attribute values and activity, and
        /// copies of the dependent tasks.
        /// </summary>
        public Task Clone()
        {
            Task clone = (Task)Activator.CreateInstance(GetType());
            foreach (TaskAttributeDefinition attribute in _attributes)
            {
                clone.Attributes[attribute.Key].Value = attribute.Value;
            }
            clone.IsActive = IsActive;
            foreach (Task task in _dependentTasks)
            {
                clone.AddDependency(task.Clone());
            }
            return clone;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
