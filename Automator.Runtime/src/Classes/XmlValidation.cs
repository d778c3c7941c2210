/*
 * Holds the XML namespaces and format version written into solution and workflow files, and loads
 * their XSD schemas once from Environment.schemasDir.
 */
using System;
using System.Xml.Linq;
using System.IO;
using System.Xml.Schema;
namespace Automator.Runtime.Classes
{
    public static class XmlValidation
    {
        public static readonly XNamespace SolutionNamespace = "http://automator.codeplex.com/solution";
        public static readonly XNamespace WorkflowNamespace = "http://automator.codeplex.com/workflow";
        /// <summary>
        /// Solution.Serialize writes this after the format comment text in each saved file.
        /// </summary>
        public static readonly String CurrentFormatVersion = "1.01";  
        public static XmlSchemaSet SolutionSchema { get; set; }
        public static XmlSchemaSet WorkflowSchema { get; set; }
        /// <summary>
        /// Runs once, before the class is first used. A schema file that is absent leaves its
        /// property null instead of throwing, and Solution's constructor logs a warning in that
        /// case.
        /// </summary>
        static XmlValidation()
        {
            string xsdPath = Path.Combine(Environment.schemasDir, "Solution.xsd");
            if (File.Exists(xsdPath))
            {
                SolutionSchema = new XmlSchemaSet();
                SolutionSchema.Add(SolutionNamespace.NamespaceName, xsdPath);
            }
            xsdPath = Path.Combine(Environment.schemasDir, "Workflow.xsd");
            if (File.Exists(xsdPath))
            {
                WorkflowSchema = new XmlSchemaSet();
                WorkflowSchema.Add(WorkflowNamespace.NamespaceName, xsdPath);
            }
        }
    }
}
