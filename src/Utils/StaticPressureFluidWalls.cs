/*
 * Supplies one pressure halt monitor for every wall condition in a solve. The creatability check
 * and the monitor builder apply the same wall test, so the scenario is consulted only when at
 * least one wall exists and then yields a monitor per wall.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Contracts.Data.Objects;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric.Values;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Thermal.TransferMethods;

namespace Melmedex.Artemis.Proxy.Fluent.Utils
{
    internal class StaticPressureFluidWalls : IBoundaryMonitorCreationScenario
    {
        public bool BoundaryMonitorsCreatable(SolveContext context)
        {
            return context.GetPhysicsConditionDtos().Any(b => b is Wall);
        }

        public IEnumerable<BoundaryMonitor> MakeMonitors(SolveContext context)
        {
            return MakeBoundaryMonitorsForWallStaticPressure(context);
        }

        private static IEnumerable<BoundaryMonitor> MakeBoundaryMonitorsForWallStaticPressure(SolveContext context)
        {
            // The convergence criterion is read once and shared by every monitor; only its numeric
            // value is set, with no unit.
            var convergenceCriteria = context.GetEngineeringConvergenceCriteria();

            // With walls W1 and W2 and a criterion of 0.01, this yields two monitors that halt at
            // 0.01. Both are named AutoPressure, each has its own new ObjectId, and each points at
            // its wall's region and id.
            return context.GetPhysicsConditionDtos()
                .Where(b => b is Wall)
                .Select(s => MakeWallBoundaryMonitorForStaticPressure(s as PhysicsConditionDto, convergenceCriteria));
        }

        private static BoundaryMonitor MakeWallBoundaryMonitorForStaticPressure(PhysicsConditionDto w, double convergenceCriteria)
        {
            return new BoundaryMonitor
            {
                ObjectId = Guid.NewGuid(),
                PhysicsRegion = w.PhysicsRegion,
                FluidCondition = w.ObjectId,
                MonitorOperation = new BoundaryMonitor.MonitorType.Halt { ConvergenceTarget = new ValueAndUnit { Value = convergenceCriteria } },
                MonitorVariable = BoundaryMonitor.MonitoredVariableType.Pressure,
                SpecializeMonitorLocation = new BoundaryMonitor.SpecifyLocation.MonitorBoundary(),
                Name = "Auto" + BoundaryMonitor.MonitoredVariableType.Pressure.ToString()
            };
        }
    }
}
