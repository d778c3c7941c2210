using System;
using System.Windows;
using Microsoft.JScript;

namespace Automator.Runtime
{
    public delegate void FileNameChangedHandler();
    public delegate void LogItemAddedHandler();
    public delegate void ModifiedChangedHandler();
	
	/// <summary>
	/// Type of message in the log.
	/// </summary>
	public enum LogMessageType:int
	{
		/// <summary>
		/// Some information message.
		/// </summary>
		Info,
		/// <summary>
		/// A message containing info about some error.
		/// </summary>
		Error,
		/// <summary>
		/// Messages containing info about any kind of warning.
		/// </summary>
		Warning,
		/// <summary>
		/// Application message.
		/// </summary>
		Application,
		/// <summary>
		/// Some ok message.
		/// </summary>
		Ok,
		Run
	};
	
	
	
}
