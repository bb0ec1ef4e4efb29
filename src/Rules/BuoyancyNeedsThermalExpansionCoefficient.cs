/*
 * Fails when buoyancy is enabled but a liquid or gaseous material assignment uses a material
 * without an isotropic thermal expansion coefficient. Solid assignments are filtered out first.
 * Each remaining assignment is looked up in its material definition, and the liquid or gas
 * property set is chosen by its state. The first missing coefficient ends the scan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Artemis.Rules.Contracts;
using Melmedex.Artemis.Rules.Contracts.RuleResults;
using Melmedex.Artemis.Data.Contracts.Views;
using Melmedex.Artemis.Simulation.Contracts.Data.Enums;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials.Properties.Definition;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics;
using Melmedex.Artemis.Simulation.Contracts.Data.Settings.Fluid;

namespace Melmedex.Artemis.Proxy.Fluent.Rules
{
    class BuoyancyNeedsThermalExpansionCoefficient : IValidatorRule<SimulationRuleContext>
    {
        private const string RuleId = nameof(BuoyancyNeedsThermalExpansionCoefficient);

        public RuleResult Run(SimulationRuleContext data)
        {
            GravitySettings gravitySettings = data.SimulationView.GetSetting<GravitySettings>().Definition;

            // With no buoyancy settings, the coefficient is not required, so any materials pass.
            if (gravitySettings.BuoyancySettings == null)
            {
                return RuleResult.Ok;
            }

            // If every assignment is solid, this list is empty, the loop never runs, and the rule
            // returns Ok.
            var materialAssignments = data.SimulationView.PhysicsRegions.Values
                .SelectMany(prv => prv.PhysicsConditions.Values)
                .Select(v => v.BaseDefinition)
                .OfType<MaterialAssignment>()
                .Where(ma => ma.State != MaterialState.Solid)
                .ToList();

            bool materialMissingThermalExpansionCoefficient = false;
            foreach (var materialAssignment in materialAssignments)
            {
                var material = data.SimulationView.GetAuxiliaryDefintion<MaterialDefinition>(materialAssignment.MaterialId).Definition;

                List<MaterialPropertySet> materialProperties;
                // After the solid filter, any state other than liquid or gaseous throws instead of
                // being skipped.
                switch (materialAssignment.State)
                {
                    case MaterialState.Liquid:
                        materialProperties = material.LiquidProperties.ToList();
                        break;
                    case MaterialState.Gaseous:
                        materialProperties = material.GasProperties.ToList();
                        break;
                    default:
                        throw new InvalidOperationException();
                }

                // The match compares exact runtime types, so a property set of a type derived from
                // MaterialIsotropicThermalExpansionCoefficient does not count as present.
                if (!materialProperties.Any(p => p.GetType() == typeof(MaterialIsotropicThermalExpansionCoefficient)))
                {
                    materialMissingThermalExpansionCoefficient = true;
                    // One missing coefficient is enough to fail the rule, so the remaining
                    // assignments are not examined.
                    break;
                }
            }

            if (!materialMissingThermalExpansionCoefficient)
            {
                return RuleResult.Ok;
            }

            // The scope lists every non-solid assignment, not only the one missing the
            // coefficient, set against the buoyancy setting.
            return new Incompatible(RuleId,
                new RuleResultScope.Setting(gravitySettings, nameof(GravitySettings.BuoyancySettings)),
                new RuleResultScope.EntityGroup(materialAssignments.Select(ma => new RuleResultScope.Entity(ma))));
        }
    }
}
