/*
 * Builds heat-flux monitors that halt the run on convergence, offered only when the solve is
 * thermal. MakeMonitors passes the context to MakeBoundaryMonitorsForInterfaceFluxes, and
 * MakeInterfaceMonitorForFluxes turns one physics condition and a convergence value into one
 * monitor.
 */
using System;
using System.Collections.Generic;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric.Values;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Coupling;

namespace Melmedex.Artemis.Proxy.Fluent.Utils
{
  internal partial class ChtInterfaceFluxes : IBoundaryMonitorCreationScenario
  {
    /// <summary>
    /// The scenario applies only when the context reports a thermal solve; otherwise it offers no
    /// heat-flux monitors.
    /// </summary>
    public bool BoundaryMonitorsCreatable(SolveContext context)
    {
      return context.IsThermal();
    }

    public System.Collections.Generic.IEnumerable<BoundaryMonitor> MakeMonitors(SolveContext context)
    {
      return MakeBoundaryMonitorsForInterfaceFluxes(context);
    }

    private static BoundaryMonitor MakeInterfaceMonitorForFluxes(PhysicsConditionDto ri, double convergenceCriteria)
    {
      BoundaryMonitor monitor = new BoundaryMonitor();
      // A new Guid on every call, so two monitors built for the same condition still have distinct
      // ids.
      monitor.ObjectId = Guid.NewGuid();
      monitor.PhysicsRegion = ri.PhysicsRegion;
      // Ties the monitor to the condition it watches through that condition's ObjectId, not a copy
      // of the condition.
      monitor.FluidCondition = ri.ObjectId;
      // The halt target sets only Value; no unit is assigned to the ValueAndUnit.
      monitor.MonitorOperation = new BoundaryMonitor.MonitorType.Halt
      {
        ConvergenceTarget = new ValueAndUnit()
        {
          Value = convergenceCriteria
        }
      };
      monitor.MonitorVariable = BoundaryMonitor.MonitoredVariableType.HeatFlux;
      monitor.SpecializeMonitorLocation = new BoundaryMonitor.SpecifyLocation.MonitorBoundary();
      // Every interface monitor gets the same name, "AutoHeatFlux", so names do not tell
      // interfaces apart.
      monitor.Name = "Auto" + BoundaryMonitor.MonitoredVariableType.HeatFlux.ToString();
      return monitor;
    }
  }
}
