/*
 * Holds a fixed list of four monitor-creation scenarios and, for a solve context, concatenates the
 * monitors of those whose creatability check passes, in list order.
 */
using System.Collections.Generic;
using System.Linq;

using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Rules.Contracts;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;

namespace Melmedex.Artemis.Proxy.Fluent.Utils
{
    /// <summary>
    /// Creates the additional boundary monitors of every scenario that applies to the solve,
    /// when monitors are to be created automatically.
    /// </summary>
    public class AutoHaltMonitorScenarios
    {
        private readonly List<IBoundaryMonitorCreationScenario> _scenarios;

        public AutoHaltMonitorScenarios()
        {
            _scenarios = new List<IBoundaryMonitorCreationScenario>
            {
                new ThermalFluidWalls(),
                new StaticPressureFluidWalls(),
                new MonitorsForInletOutlet(),
                new ChtInterfaceFluxes()
            };
        }

        public IEnumerable<BoundaryMonitor> AdditionalBoundaryMonitors(SolveContext context)
        {
            // When automatic creation is off, no scenario is consulted at all.
            if (!context.AutoCreateMonitors())
            {
                return Enumerable.Empty<BoundaryMonitor>();
            }
                
            // The query is deferred: the checks and monitor creation run when the caller
            // enumerates the result, and again on every enumeration, which for the wall scenarios
            // yields new ObjectIds each time.
            return _scenarios.Where(s => s.BoundaryMonitorsCreatable(context)).SelectMany(s => s.MakeMonitors(context));
        }

    }
}
