/*
 * Exercises Solution: saving and reopening a file, loading a file with a missing workflow or a
 * schema failure, loading from database text, and the Modified flag, name and log notifications.
 * Load reports problems as entries in Log.Instance rather than by throwing, so the tests check the
 * log. WriteSolution wraps the given inner XML in a Solution root in the solution namespace with
 * an empty Guid Id. This lets tests feed hand-written files to Load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Automator.Runtime;
using Xunit;

namespace Automator.Tests
{
    /// <summary>
    /// Saving and opening solutions, and the name and log that the main window shows for them.
    /// </summary>
    public class SolutionTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own random temp
        /// directory, and Dispose deletes it with its contents.
        /// </summary>
        private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private string WriteSolution(string fileName, string content)
        {
            string path = Path.Combine(_dir, fileName);
            File.WriteAllText(path, string.Format("<Solution xmlns=\"http://automator.codeplex.com/solution\" Id=\"{0}\">{1}</Solution>", Guid.Empty, content));
            return path;
        }

        [Fact]
        public void SavedSolutionOpensCleanAndNamedAfterItsFile()
        {
            Solution solution = new Solution();
            solution.FileName = Path.Combine(_dir, "Nightly.autosln");
            solution.Serialize().Save(solution.FileName);

            Solution opened = new Solution();
            opened.Load(solution.FileName);

            // Loading a file that was just saved logs nothing and leaves Modified false, and the
            // name is the file name including its extension.
            Assert.Empty(opened.Log.Instance);
            Assert.False(opened.Modified);
            Assert.Equal("Nightly.autosln", opened.Name);
        }

        [Fact]
        public void MissingWorkflowFileIsLoggedAndLeftOut()
        {
            string missing = Path.Combine(_dir, "Gone.xml");
            // The Uri points to a path that is never written, so Load finds the workflow file
            // absent; the workflow is left out and the solution stays unmodified.
            string path = WriteSolution("Main.autosln", string.Format(
                "<Workflows><Workflow Id=\"{0}\" Uri=\"{1}\" /></Workflows><GlobalVariables />", Guid.Empty, new Uri(missing)));

            Solution solution = new Solution();
            solution.Load(path);

            LogItem item = Assert.Single(solution.Log.Instance);
            Assert.Equal(LogMessageType.Error, item.Type);
            Assert.Equal("File not found: " + missing, item.Message);
            Assert.Empty(solution.Workflows);
            Assert.False(solution.Modified);
        }

        [Fact]
        public void FileThatFailsTheSchemaIsLogged()
        {
            // The check only needs the logged message to name the offending element.
            string path = WriteSolution("Bad.autosln", "<Workflows /><Unexpected />");

            Solution solution = new Solution();
            solution.Load(path);

            LogItem item = Assert.Single(solution.Log.Instance);
            Assert.Equal(LogMessageType.Error, item.Type);
            Assert.Contains("Unexpected", item.Message);
        }

        [Fact]
        public void SolutionFromTheDatabaseIsNamedByItsRow()
        {
            Guid id = Guid.NewGuid();
            Solution solution = new Solution();
            // Load receives only an id, a name and the XML text, as it would from a database row.
            solution.Load(id, "Nightly", File.ReadAllText(WriteSolution("Row.autosln", "<Workflows /><GlobalVariables />")));

            Assert.Equal(id, solution.Id);
            Assert.Equal("Nightly", solution.Name);
            solution.ClearId();
            solution.FileName = string.Empty;
            // Once ClearId has run and FileName is empty, the name falls back to "New Solution".
            Assert.Equal("New Solution", solution.Name);
        }

        [Fact]
        public void ModifiedMarksTheNameAndTellsTheViews()
        {
            Solution solution = new Solution();
            List<string> changed = new List<string>();
            int modifiedChanged = 0;
            solution.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            solution.ModifiedChanged += () => modifiedChanged++;

            solution.Modified = true;

            // Setting Modified appends an asterisk to the name, and PropertyChanged reports only
            // Name while ModifiedChanged fires once.
            Assert.Equal("New Solution*", solution.Name);
            Assert.Equal(new[] { "Name" }, changed);
            Assert.Equal(1, modifiedChanged);
        }

        [Fact]
        public void LogTellsTheOutputPaneOfEachMessage()
        {
            Solution solution = new Solution();
            int added = 0;
            solution.Log.LogItemAdded += () => added++;

            solution.Log.AddLog(LogMessageType.Run, "Running");

            Assert.Equal(1, added);
            Assert.Equal("Running", Assert.Single(solution.Log.Instance).Message);
            solution.Log.Clear();
            Assert.Empty(solution.Log.Instance);
        }
    }
}
