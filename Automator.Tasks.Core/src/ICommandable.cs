namespace Automator.Interfaces
{
    /// <summary>
    /// An object that shows a command line: the text a task gives of what it will do.
    /// </summary>
    public interface ICommandable
    {
        /// <summary>
        /// The command text.
        /// </summary>
        string CommandText { get; set; }
    }
}
