// Stand-in for the solver client's datamodel: how the solver decides convergence.
namespace Melmedex.Study.Fluent.Service.Datamodel.ConvergenceMonitors
{
    public enum ConvergenceOption
    {
        ResidualMonitorOnly,
        ResidualMonitor,
        EngineeringMonitor
    }
}
