/*
 * A one-way WPF binding converter that turns a Task instance into the version string of the
 * assembly defining its runtime type.
 */
namespace Automator.Classes
{
    using System;
    using System.Windows.Data;
    using System.Reflection;
    using Automator.Interfaces;
    using Automator.Tasks.Core;

    public class TaskToAssemblyVersionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Task)
                return Assembly.GetAssembly(value.GetType()).GetName().Version.ToString();

            // A null value or any non-Task value shows as an empty string.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
