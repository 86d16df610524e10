using System.Runtime.Serialization;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Scheduling configuration of a connector, read by the scheduler of the program.
    /// </summary>
    [DataContract(Name = "SchedulerConfiguration", Namespace = Constants.Core10Namespace)]
    public class SchedulerConfiguration
    {
    }
}
