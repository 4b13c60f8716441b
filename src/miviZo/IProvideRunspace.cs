/*
 * Lets callers run an execution request on a runspace the implementer supplies.
 */
namespace miviZo
{
    public interface IProvideRunspace
    {
        void InvokeOnRunspace(sxExecutionRequest executionRequest);
    }
}
