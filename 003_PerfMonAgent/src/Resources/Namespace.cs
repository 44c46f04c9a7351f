// Monitor.cs opens this namespace (using PerfMonAgent.Resources). The part's resource class,
// LocalResources, is declared in PerfMonAgent, which Monitor sees anyway; nothing else here.
namespace PerfMonAgent.Resources
{
}
