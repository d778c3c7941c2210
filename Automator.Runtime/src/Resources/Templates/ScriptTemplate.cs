/*
 * C# source template: the marked placeholder inside Main receives the script text before
 * compiling.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Automator.Runtime.Compiler
{
    public class Script
    {
        public object Main(object value)
        {
<<<script>>>
        }
    }
}
