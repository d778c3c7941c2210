using System;
using System.Collections.ObjectModel;

namespace Automator.Runtime
{
    /// <summary>
    /// The messages of a solution or workflow, shown in the output pane.
    /// </summary>
    public class Log
    {
        private readonly ObservableCollection<LogItem> _instance = new ObservableCollection<LogItem>();

        public event LogItemAddedHandler LogItemAdded;

        public ObservableCollection<LogItem> Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Adds a message with the current time.
        /// </summary>
        public void AddLog(LogMessageType type, string message)
        {
            _instance.Add(new LogItem { Type = type, Time = DateTime.Now, Message = message });
            if (LogItemAdded != null)
            {
                LogItemAdded();
            }
        }

        public void Clear()
        {
            _instance.Clear();
        }
    }

    /// <summary>
    /// One message of a log.
    /// </summary>
    public class LogItem
    {
        public LogMessageType Type { get; set; }

        public DateTime Time { get; set; }

        public string Message { get; set; }
    }
}
