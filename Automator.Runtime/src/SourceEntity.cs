/*
 * Declares the source kinds and the execution states an entity can report.
 */
using System.Windows;

namespace Automator.Runtime
{
	public enum SourceType:int{Script,Condition};
	public enum EntityExecutingState { Ready, Executing, Completed, Error };
		
}
