import System;
import System.IO;
import System.Text;

package Automator.Runtime.Compiler
{
    public class Script
    {
        public function Main(value : Object) : Object
        {
<<<script>>>
        }
    }
}
