using System;
using System.Reflection;

namespace Automator.Tasks.Core
{
    /// <summary>
    /// Finds the tasks that an assembly offers.
    /// </summary>
    public static class TaskManager
    {
        /// <summary>
        /// Adds one new instance of each public, non-abstract task type of the assembly that has a
        /// parameterless constructor. A file that is no .NET assembly is passed over.
        /// </summary>
        public static void GetAllTasksFromAssembly(string path, ref TaskCollection tasks)
        {
            Assembly assembly;
            try
            {
                assembly = Assembly.LoadFrom(path);
            }
            catch (BadImageFormatException)
            {
                return;
            }

            foreach (Type type in assembly.GetExportedTypes())
            {
                if (type.IsSubclassOf(typeof(Task)) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    tasks.Add((Task)Activator.CreateInstance(type));
                }
            }
        }
    }
}
