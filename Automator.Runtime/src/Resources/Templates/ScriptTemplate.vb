' Wraps script code in a Script.Main function taking one Object and returning one, with common
' namespaces imported unqualified.
Imports System
Imports System.Collections.Generic
Imports System.Data
Imports System.IO
Imports System.Linq
Imports System.Text
Imports System.Xml.Linq

Namespace Automator.Runtime.Compiler
    Public Class Script
        Public Function Main(ByVal value As Object) As Object
<<<script>>>
        End Function
    End Class
End Namespace
