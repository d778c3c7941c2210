using System;
using System.IO;

namespace Automator.Runtime
{
    /// <summary>
    /// The folders the program works with.
    /// </summary>
    public static class Environment
    {
        /// <summary>
        /// The user's data folder, for settings.xml, layout.xml and feed.xml; created when missing.
        /// </summary>
        public static readonly string xmlDir = Directory.CreateDirectory(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Automator")).FullName;

        /// <summary>
        /// The XSD schemas beside the program.
        /// </summary>
        public static readonly string schemasDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schemas");

        /// <summary>
        /// The add-in assemblies beside the program.
        /// </summary>
        public static readonly string addinsDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Addins");
    }
}
