/*
 * Models a solution as a set of workflows that is saved to and read back from an XML document.
 * Workflows enter through AddWorkflow, which sets their Parent to this solution and marks the
 * solution modified, while the public list is a read-only wrapper. Serialize writes a Solution
 * element listing each workflow's Id and file Uri. Deserialize reads that list back, loading each
 * workflow from the database when its Id is non-empty and from its file otherwise. Load failures
 * are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Automator.Runtime.Classes;
using System.Xml.Linq;
using System.Data;
using System.IO;
namespace Automator.Runtime
{
    public sealed class Solution : RuntimeEntity
    {
        /// <summary>
        /// With an empty Id, a FileName of C:\work\a.xml and unsaved changes, this gives "a.xml*".
        /// With no FileName it gives "New Solution", and a non-empty Id shows FileName unchanged.
        /// </summary>
        public override string Name
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                if (!this.Id.Equals(Guid.Empty))
                {
                    builder.Append(FileName);
                }
                else if (String.IsNullOrEmpty(FileName))
                    builder.Append("New Solution");
                else builder.Append(Path.GetFileName(FileName));
                if (this.Modified) builder.Append("*");
                return builder.ToString();
            }
        }

        private WorkflowCollection _workflows = new WorkflowCollection();
        /// <summary>
        /// Each get wraps the live collection anew, so callers see later additions but must make
        /// changes through AddWorkflow and RemoveWorkflow.
        /// </summary>
        public ReadOnlyWorkflowCollection Workflows
        {
            get
            {
                return new ReadOnlyWorkflowCollection(_workflows); 
            }
        }
        /// <summary>
        /// With a schema loaded, XSDSchema is set from it. The comment text set here is what
        /// Serialize prefixes to the format version.
        /// </summary>
        public Solution()
        {
            if (XmlValidation.SolutionSchema != null)
                XSDSchema = XmlValidation.SolutionSchema;
            else Log.AddLog(LogMessageType.Warning, "Could not load Solution XSD schema");
            FileFormatCommentString = "Automator Solution File, Format Version ";
        }
        public Workflow CreateWorkflow()
        {
            Workflow workflow = new Workflow();
            this.AddWorkflow(workflow);
            return workflow;
        }
        public void AddWorkflow(Workflow value)
        {
            value.Parent = this;
            _workflows.Add(value);
            Modified = true;
        }
        /// <summary>
        /// Clears the workflow's Parent only when it was in the collection, and the return value
        /// says whether it was.
        /// </summary>
        public bool RemoveWorkflow(Workflow value)
        {
            Modified = true;
            if (_workflows.Remove(value))
            {
                value.Parent = null;
                return true;
            }
            return false;
        }
        public void ClearWorkflows()
        {
            _workflows.Clear();
        }
        /// <summary>
        /// Rebuilds XML from the current workflows and returns it. Workflows without a FileName are
        /// left out, each remaining FileName becomes a relative or absolute Uri, and
        /// GlobalVariables is written empty.
        /// </summary>
        public override XDocument Serialize()
        {
            XML = new XDocument(new XDeclaration("1.0", "utf-8", "yes"), new XComment(string.Format("{0}{1}", FileFormatCommentString, XmlValidation.CurrentFormatVersion)),
                new XElement(XmlValidation.SolutionNamespace + "Solution", new XAttribute("Id", this.Id.ToString()),
                    new XElement(XmlValidation.SolutionNamespace + "Workflows",
                        from t in this.Workflows
                        where !String.IsNullOrEmpty(t.FileName)
                        select new XElement(XmlValidation.SolutionNamespace + "Workflow", new XAttribute("Id", t.Id.ToString()),
                            new XAttribute("Uri", new Uri(t.FileName, UriKind.RelativeOrAbsolute)))),
                    new XElement(XmlValidation.SolutionNamespace + "GlobalVariables")));
            return this.XML;
        }
        /// <summary>
        /// Reads the Workflows element of XML after base.Deserialize. Child elements whose local
        /// name is not Workflow are skipped.
        /// </summary>
        protected override void Deserialize()
        {
            base.Deserialize();
            // The outer try catches a missing Solution or Workflows element, where Element returns
            // null and the loop throws.
            try
            {
                foreach (var t in XML.Element(XmlValidation.SolutionNamespace + "Solution").Element(XmlValidation.SolutionNamespace + "Workflows").Elements())
                {
                    // Each workflow has its own try, so a malformed Id, a missing attribute or a
                    // missing file is logged and the remaining workflows still load.
                    try
                    {
                        if (t.Name.LocalName.Equals("Workflow"))
                        {
                            // A non-empty Id means the workflow is stored in the database and is
                            // fetched with DataAccess.Select. An Id with no matching row is
                            // skipped without a log entry.
                            Guid wid = Guid.Parse(t.Attribute("Id").Value);
                            if (!wid.Equals(Guid.Empty))
                            {
                                DataTable dt = DataAccess.Select(wid);
                                if (dt != null && dt.Rows.Count > 0)
                                {
                                    DataRowView row = dt.DefaultView[0];
                                    Workflow wflow = CreateWorkflow();
                                    wflow.Load(Guid.Parse(row["Id"].ToString()), row["Name"].ToString(), row["XmlData"].ToString());
                                    // Clears the workflow's flag after Load so that a freshly
                                    // loaded workflow does not show as changed.
                                    wflow.Modified = false;
                                }
                            }
                            else
                            {
                                // Otherwise the Uri attribute must be absolute, because the
                                // one-argument Uri constructor rejects relative text. A missing
                                // file is logged through the throw below.
                                Uri wpath = new Uri(t.Attribute("Uri").Value);
                                if (File.Exists(wpath.LocalPath))
                                {
                                    Workflow wflow = CreateWorkflow();
                                    wflow.Load(wpath.LocalPath);
                                    wflow.Modified = false;
                                }
                                else throw new FileNotFoundException(String.Format("File not found: {0}", wpath.LocalPath));
                            }
                        }
                    }
                    catch (Exception ex) { Log.AddLog(Automator.Runtime.LogMessageType.Error, ex.Message); }
                }
            }
            catch (Exception ex) { Log.AddLog(Automator.Runtime.LogMessageType.Error, ex.Message); }
        }
    }
}
