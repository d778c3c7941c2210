/*
 * Holds one process-wide list of copied tasks, newest first; pasting moves a task into a workflow
 * and removes it from this list.
 */
using System.Collections.Generic;
using Automator.Tasks.Core;
using System.Collections.ObjectModel;

namespace Automator.Runtime.Classes
{
	public static class TaskClipboard
	{
		#region Fields and Properties

		private static ObservableCollection<Task> _instance = new ObservableCollection<Task>();
		public static ObservableCollection<Task> Instance
		{
			get { return _instance;  }
		}

		#endregion

		#region Methods

		public static void Add(Task task)
		{
			// Inserting at index zero keeps the latest task first.
			_instance.Insert(0, task);
		}

		public static void Remove(Task task)
		{
			_instance.Remove(task);
		}

		public static void Paste(Task task, Workflow workflow)
		{
			workflow.Tasks.Add(task);
			workflow.Modified = true;
			// Removal follows the add, so each entry pastes once.
			Remove(task);
		}

		#endregion
	}
}
