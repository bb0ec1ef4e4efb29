using System.Collections.Generic;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;

namespace Melmedex.Artemis.Proxy.Fluent.Utils
{
    /// <summary>
    /// One case in which boundary monitors are made automatically.
    /// </summary>
    internal interface IBoundaryMonitorCreationScenario
    {
        bool BoundaryMonitorsCreatable(SolveContext context);

        IEnumerable<BoundaryMonitor> MakeMonitors(SolveContext context);
    }
}
