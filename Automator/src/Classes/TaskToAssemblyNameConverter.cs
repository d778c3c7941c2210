/*
 * A one-way WPF binding converter that turns a Task instance into the file name of the assembly
 * that defines its runtime type.
 */
namespace Automator.Classes
{
    using System;
    using System.Windows.Data;
using System.Reflection;
using System.IO;
    using Automator.Interfaces;
    using Automator.Tasks.Core;

    public class TaskToAssemblyNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Task)
                return Path.GetFileName(Assembly.GetAssembly(value.GetType()).Location);

            // A null value or any non-Task value binds to an empty string rather than failing.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
