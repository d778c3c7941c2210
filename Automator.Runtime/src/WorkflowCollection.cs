/*
 * A list of workflows that raises change notifications, and a read-only view that follows the
 * wrapped list.
 */
using System.Collections.ObjectModel;

namespace Automator.Runtime
{
    public class WorkflowCollection : ObservableCollection<Workflow>
	{
	}
	public class ReadOnlyWorkflowCollection : ReadOnlyObservableCollection<Workflow>
	{
        public ReadOnlyWorkflowCollection(WorkflowCollection collection)
            : base(collection)
        {

        }            
    }
}
