/*
 * Compiles a user-supplied script or condition, written in C#, VB.NET or JScript, into an
 * in-memory assembly and runs it. The constructor picks a template by source type and language,
 * pastes the user source into it and compiles at once, and Errors then exposes the outcome.
 * Execute creates the compiled class and calls its Main with one argument. All instances share one
 * static set of compiler parameters built in the static constructor.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Reflection;
using Microsoft.CSharp;
using Microsoft.JScript;
using Microsoft.VisualBasic;
using System.Windows.Resources;
using System.IO;
using System.Windows;

namespace Automator.Runtime.Compiler
{
	public class DynamicCompiler
	{
        /// <summary>
        /// These are the names the constructor's language switch accepts, and they must match its
        /// cases exactly.
        /// </summary>
        private static ObservableCollection<string> _sourceLanguages;
        public static ObservableCollection<string> SourceLanguages { get { return DynamicCompiler._sourceLanguages; } }
        private CompilerResults results;
        /// <summary>
        /// Holds the compiler's errors and warnings after construction, and is null only while no
        /// compilation result exists. Warnings are treated as errors, so any warning fails the
        /// build.
        /// </summary>
        public CompilerErrorCollection Errors
        {
            get
            {
                if (results != null) return results.Errors;
                else return null;
            }
        }
        private static CompilerParameters cparams;
        private SourceType _sourceType;
        static DynamicCompiler()
        {
            DynamicCompiler._sourceLanguages = new ObservableCollection<string>() { "C#", "VB.NET", "JScript" };
            // Shared by every instance. The reference list fixes which assemblies user code can
            // use, and GenerateInMemory keeps the output off disk.
            cparams = new CompilerParameters();
            cparams.ReferencedAssemblies.Add("mscorlib.dll");
            cparams.ReferencedAssemblies.Add("System.dll");
            cparams.ReferencedAssemblies.Add("System.Xml.dll");
            cparams.ReferencedAssemblies.Add("System.Xml.Linq.dll");
            cparams.ReferencedAssemblies.Add("System.Core.dll");
            cparams.ReferencedAssemblies.Add("Microsoft.CSharp.dll");
            cparams.ReferencedAssemblies.Add("System.Data.dll");
            cparams.ReferencedAssemblies.Add("System.Data.DataSetExtensions.dll");
            cparams.GenerateExecutable = false;
            cparams.GenerateInMemory = true;
            cparams.TreatWarningsAsErrors = true;
        }
        /// <summary>
        /// Loads ScriptTemplate or ConditionTemplate with the extension .cs, .vb or .js from the
        /// assembly's resources. For example, "VB.NET" with SourceType.Condition reads
        /// ConditionTemplate.vb. Any other language string throws NullReferenceException.
        /// </summary>
        public DynamicCompiler(String language, String source, SourceType type)
        {
            this._sourceType = type;
            string templateName = string.Empty;
            switch (_sourceType)
            {
                case SourceType.Script:
                    templateName = "ScriptTemplate";
                    break;
                case SourceType.Condition:
                    templateName = "ConditionTemplate";
                    break;
            }
            Uri uri;
            CodeDomProvider compiler;
            switch (language)
            {
                case "C#":
                    uri = new Uri(string.Format("/Automator.Runtime;component/Resources/Templates/{0}.cs", templateName), UriKind.Relative);
                    compiler = new CSharpCodeProvider();
                    break;
                case "VB.NET":
                    uri = new Uri(string.Format("/Automator.Runtime;component/Resources/Templates/{0}.vb", templateName), UriKind.Relative);
                    compiler = new VBCodeProvider();
                    break;
                case "JScript":
                    uri = new Uri(string.Format("/Automator.Runtime;component/Resources/Templates/{0}.js", templateName), UriKind.Relative);
                    compiler = new JScriptCodeProvider();
                    break;
                default:
                    throw new NullReferenceException();
            }
            StreamResourceInfo resource = Application.GetResourceStream(uri);
            // Rewinds the resource stream before reading it, then replaces every <<<script>>>
            // marker in the template with the user source.
            resource.Stream.Position = 0; string modifiedsource;
            using (TextReader tr = new StreamReader(resource.Stream)) { modifiedsource = tr.ReadToEnd().Replace("<<<script>>>", source); } 
            results = compiler.CompileAssemblyFromSource(cparams, modifiedsource);
        }
        /// <summary>
        /// Each call builds a new Automator.Runtime.Compiler.Script instance, so no state survives
        /// between runs. The template must declare that class with a Main method that takes one
        /// argument.
        /// </summary>
        private object ExecuteScript(object value)
        {
            object host = results.CompiledAssembly.CreateInstance("Automator.Runtime.Compiler.Script");
            Type objType = host.GetType();
            return objType.InvokeMember("Main",
                       BindingFlags.InvokeMethod, null, host,
                       new object[] { value });
        }
        /// <summary>
        /// Works like ExecuteScript but for the Condition class. The result is cast to bool, so a
        /// Main that returns any other type throws.
        /// </summary>
        private bool ExecuteCondition(object value)
        {
            object host = results.CompiledAssembly.CreateInstance("Automator.Runtime.Compiler.Condition");
            Type objType = host.GetType();
            return (bool)objType.InvokeMember("Main",
                        BindingFlags.InvokeMethod, null, host,
                        new object[] { value });
        }
        /// <summary>
        /// Dispatches on the source type given at construction, and both paths read
        /// CompiledAssembly, so compilation must have succeeded; check Errors first. Any other
        /// source type returns null.
        /// </summary>
        public object Execute(object value)
        {
            switch (_sourceType)
            {
                case SourceType.Script:
                    return ExecuteScript(value);
                case SourceType.Condition:
                    return ExecuteCondition(value);
                default:
                    return null;
            }
        }
	}
}
