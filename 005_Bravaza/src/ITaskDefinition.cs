/*
 * Contract for a runnable task exposing its target and a progress event.
 */
using System.Reflection;

namespace Bravaza
{
    public interface ITaskDefinition
    {
        EventInfo ProgressChangedEventInfo { get; set; }
        object Target { get; }
        object Execute();
    }
}
