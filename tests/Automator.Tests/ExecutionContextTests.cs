/*
 * Checks that WorkflowExecutionContext.DereferenceVariables expands %NAME% environment variables,
 * turns a non-string value into its string form ("True" for true) and returns an empty string for
 * null.
 */
using System;
using Automator.Tasks.Core;
using Xunit;

namespace Automator.Tests
{
    /// <summary>
    /// Tasks read their settings through the run's context, which expands environment variables.
    /// </summary>
    public class ExecutionContextTests
    {
        [Fact]
        public void VariablesAreExpandedAndNullIsEmpty()
        {
            // This sets the variable for the whole test process, not just for this context.
            System.Environment.SetEnvironmentVariable("AUTOMATOR_TEST_DIR", "/data/in");
            WorkflowExecutionContext context = new WorkflowExecutionContext();

            Assert.Equal("/data/in/report.txt", context.DereferenceVariables("%AUTOMATOR_TEST_DIR%/report.txt"));
            Assert.Equal("True", context.DereferenceVariables(true));
            Assert.Equal(string.Empty, context.DereferenceVariables(null));
        }
    }
}
