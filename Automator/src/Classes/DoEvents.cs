/*
 * Lets the dispatcher of the calling thread run everything already queued at Background priority
 * and above (layout and render included) before returning, so a change made just before a long
 * piece of work on the UI thread, such as showing the busy indicator, is drawn first.
 */
using System.Windows.Threading;

namespace Automator.Classes.WPFToolkit
{
    /// <summary>
    /// Processes the pending work of the current dispatcher, in the manner of a message pump.
    /// </summary>
    public static class DoEvents
    {
        /// <summary>
        /// Runs a nested dispatcher frame until an operation queued at Background priority is
        /// reached, so every operation of higher priority queued before it has run.
        /// </summary>
        public static void Push()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Ends the nested frame that Push started.
        /// </summary>
        private static object ExitFrame(object frame)
        {
            ((DispatcherFrame)frame).Continue = false;
            return null;
        }
    }
}
