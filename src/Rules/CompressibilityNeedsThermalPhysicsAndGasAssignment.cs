/*
 * Validation rule that applies only while compressibility is enabled. It requires every fluid
 * physics region to carry the Thermal flag and at least one material assignment to be gaseous. It
 * returns Ok or an Incompatible result for the first check that fails.
 */
using Melmedex.Artemis.Data.Contracts.Views;
using Melmedex.Artemis.Rules.Contracts;
using Melmedex.Artemis.Rules.Contracts.RuleResults;
using Melmedex.Artemis.Simulation.Contracts.Data.Enums;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid;
using Melmedex.Artemis.Simulation.Contracts.Data.Settings.Fluid;

using System.Linq;

namespace Melmedex.Artemis.Proxy.Fluent.Rules
{
    /// <summary>
    ///     Is compressible requires thermal physics and gas material
    /// </summary>
    internal class CompressibilityNeedsThermalPhysicsAndGasAssignment : IValidatorRule<SimulationRuleContext>
    {
        private const string RuleId = "CompressibilityNeedsThermalPhysicsAndGasAssignment";

        public RuleResult Run(SimulationRuleContext data)
        {
            var compressibilitySettings = data.SimulationView.GetSetting<CompressibilitySettings>().Definition;

            // Compressibility only need to be handled with it is set to true
            if (!compressibilitySettings.IsCompressible)
                return RuleResult.Ok;

            var fluidPhysicsRegions = data.SimulationView.PhysicsRegions.Values.Select(v => v.BaseDefinition).OfType<FluidPhysicsRegion>().ToList();
            // Assignments come from the conditions of every physics region, not only fluid ones.
            var materialAssignments = data.SimulationView.PhysicsRegions.Values.SelectMany(prv => prv.PhysicsConditions.Values)
                                                                                .Select(v => v.BaseDefinition)
                                                                                .OfType<MaterialAssignment>()
                                                                                .ToList();

            // HasFlag accepts combined types such as Thermal plus other flags. With no fluid
            // regions, All returns true and this check passes.
            var allFluidRegionAreEnergyActive = fluidPhysicsRegions.All(pr => pr.PhysicsType.HasFlag(FluidPhysicsTypes.Thermal));
            // With no material assignments, Any returns false, so the rule reports
            // incompatibility.
            var atLeastOneGasAssignment = materialAssignments.Any(ma => ma.State == MaterialState.Gaseous);

            // The thermal check runs first, so when both checks fail only the regions are
            // reported.
            if (!allFluidRegionAreEnergyActive)
            {
                // The group lists every fluid region, including the ones that already have Thermal
                // set.
                return new Incompatible(RuleId,
                                new RuleResultScope.Setting(compressibilitySettings, nameof(compressibilitySettings.IsCompressible)),
                                new RuleResultScope.EntityGroup(fluidPhysicsRegions.Select(pr => new RuleResultScope.Entity(pr))));
            }

            if (!atLeastOneGasAssignment)
            {
                // Every assignment is listed here, and the group is empty when no assignments
                // exist.
                return new Incompatible(RuleId,
                                new RuleResultScope.Setting(compressibilitySettings, nameof(compressibilitySettings.IsCompressible)),
                                new RuleResultScope.EntityGroup(materialAssignments.Select(ma => new RuleResultScope.Entity(ma))));
            }

            return RuleResult.Ok;
        }
    }
}
