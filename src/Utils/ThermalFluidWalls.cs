/*
 * Supplies a temperature halt monitor for each wall whose heat specification is neither insulated
 * nor a fixed temperature, but only in thermal solves. The wall filter finds each wall's thermal
 * specification among the conditions of the wall's physics region, matched by the wall's id. The
 * builder then gives every selected wall a monitor that halts at the context's engineering
 * convergence criterion.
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
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.Thermal;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Thermal.TransferMethods;

namespace Melmedex.Artemis.Proxy.Fluent.Utils
{
    internal class ThermalFluidWalls : IBoundaryMonitorCreationScenario
    {
        public bool BoundaryMonitorsCreatable(SolveContext context)
        {
            // Being thermal is enough to consult this scenario, so it can still yield no monitors
            // when every wall is insulated or temperature-specified.
            return context.IsThermal();
        }

        public IEnumerable<BoundaryMonitor> MakeMonitors(SolveContext context)
        {
            return MakeBoundaryMonitorsForWallTemperature(context);
        }

        private static IEnumerable<BoundaryMonitor> MakeBoundaryMonitorsForWallTemperature(SolveContext context)
        {
            var convergenceCriteria = context.GetEngineeringConvergenceCriteria();

            // The type test runs first, so the specification lookup happens only for walls. For
            // walls A (insulated), B (fixed temperature) and C (any other method), only C gets a
            // monitor.
            return context.GetPhysicsConditionDtos()
                .Where(b => b is Wall wall && WallNotIsothermal(wall, context))
                .Select(s => MakeWallBoundaryMonitorForTemperature(s as PhysicsConditionDto, convergenceCriteria));
        }

        private static bool WallNotIsothermal(Wall wall, SolveContext context)
        {
            var heatSpec = GetWallHeatSpec(wall, context);
            return !(heatSpec is HeatTransferMethod.InsulatedMethod) && !(heatSpec is HeatTransferMethod.TemperatureMethod);
        }

        private static HeatTransferMethod GetWallHeatSpec(Wall input, SolveContext context)
        {
            // Single requires exactly one WallThermalSpecification in the region whose
            // FluidCondition is this wall's id; none or several make it throw, which stops
            // enumeration of the monitors.
            var spec = context.Simulation.PhysicsRegions[input.PhysicsRegion].PhysicsConditions.Select(kvp => kvp.Value.BaseDefinition)
                .OfType<WallThermalSpecification>()
                .Single(t => t.FluidCondition == input.ObjectId);

            return spec.ThermalSpecification;
        }

        private static BoundaryMonitor MakeWallBoundaryMonitorForTemperature(PhysicsConditionDto w, double convergenceCriteria)
        {
            return new BoundaryMonitor
                    {
                        ObjectId = Guid.NewGuid(),
                        PhysicsRegion = w.PhysicsRegion,
                        FluidCondition = w.ObjectId,
                        MonitorOperation = new BoundaryMonitor.MonitorType.Halt { ConvergenceTarget = new ValueAndUnit { Value = convergenceCriteria } },
                        MonitorVariable = BoundaryMonitor.MonitoredVariableType.Temperature,
                        SpecializeMonitorLocation = new BoundaryMonitor.SpecifyLocation.MonitorBoundary(),
                        Name = "Auto" + BoundaryMonitor.MonitoredVariableType.Temperature.ToString()
                    };
        }
    }
}
