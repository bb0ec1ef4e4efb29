/*
 * Makes one heat-flux monitor for each region interface that joins a fluid region to a solid
 * region.
 */
using System.Collections.Generic;
using System.Linq;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Coupling;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;

namespace Melmedex.Artemis.Proxy.Fluent.Utils
{
  internal partial class ChtInterfaceFluxes
  {
    /// <summary>
    /// One heat-flux halt monitor per fluid-solid region interface, all sharing the engineering
    /// convergence criterion.
    /// </summary>
    private static IEnumerable<BoundaryMonitor> MakeBoundaryMonitorsForInterfaceFluxes(SolveContext context)
    {
      // The criterion is read once, when the method is called, but the query itself is deferred.
      // Each enumeration rereads the condition DTOs and builds new monitor objects.
      double convergenceCriteria = context.GetEngineeringConvergenceCriteria();
      return context.GetPhysicsConditionDtos()
        .OfType<RegionInterface>()
        .Where(ri => context.IsFluidSolidInterface(ri))
        .Select(ri => MakeInterfaceMonitorForFluxes(ri, convergenceCriteria));
    }
  }
}
