/*
 * Builds the solution-controls DTO from the simulation's SolutionControls setting and from the
 * context's turbulence model and thermal state. The convergence type is mapped first, and it then
 * decides, through NoHaltMonitors, which of the two residual-monitoring flags is set. The
 * turbulence model decides which equation criteria receive the shared convergence value.
 * NoHaltMonitors reads the boundary monitors in every physics region and, for the engineering
 * option, also the context's auto monitors.
 */
using Melmedex.Artemis.Data.Contracts.Views;
using Melmedex.Artemis.Proxy.Fluent.Utils;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Artemis.Simulation.Contracts.Data.Settings.Fluid;
using Melmedex.Study.Fluent.Service.Datamodel;
using Melmedex.Study.Fluent.Service.Datamodel.ConvergenceMonitors;
using System.Linq;


namespace Melmedex.Artemis.Proxy.Fluent.DtoMapping
{
    /// <summary>
    /// Solution controls mapper.
    /// </summary>
    public class SolutionControlsMapper
    {
        /// <summary>
        /// Map.
        /// </summary>
        /// <param name="context">Solve context.</param>
        /// <returns>Solution settings dto.</returns>
        public static SolutionControlsDto Map(SolveContext context)
        {
            SolutionControlsDto dto = new SolutionControlsDto("solution-controls");

            dto.TurbulenceSpecification = context.GetTurbulenceModel();

            var controls = context.Simulation.GetSetting<SolutionControls>().Definition;

            // Only the three listed convergence types are mapped, and any other value throws
            // InvalidOperationException before the option is used further down.
            dto.ConvergenceOption = controls.ConvergenceOption switch
            {
                SolutionControls.ConvergenceType.NumericalResidual => ConvergenceOption.ResidualMonitorOnly,
                SolutionControls.ConvergenceType.UserHalt          => ConvergenceOption.ResidualMonitor,
                SolutionControls.ConvergenceType.Engineering       => ConvergenceOption.EngineeringMonitor,
                _                                                  => throw new System.InvalidOperationException()
            };

            // The two flags are always opposites. For example, a user-halt setup with one boundary
            // monitor whose operation is Halt makes NoHaltMonitors return false, so
            // IsMonitorResidualsOnly becomes true and IsMonitorResidualsAndHaltUponConvergence
            // false.
            bool isMonitorResiduals = NoHaltMonitors(context, dto.ConvergenceOption);
            dto.IsMonitorResidualsAndHaltUponConvergence = isMonitorResiduals;
            dto.IsMonitorResidualsOnly = !isMonitorResiduals;

            dto.Continuity = controls.ConvergenceControl;
            dto.XVelocity = controls.ConvergenceControl;
            dto.YVelocity = controls.ConvergenceControl;
            dto.ZVelocity = controls.ConvergenceControl;
            // Models other than the listed Spalart-Allmaras, k-epsilon and k-omega variants set no
            // turbulence criteria, and those fields keep their defaults.
            switch (dto.TurbulenceSpecification)
            {
                case TurbulenceSpecification.SpalartAllmaras:
                    dto.Nut = controls.ConvergenceControl;
                    dto.NutMonitorOnly = controls.ConvergenceControl;
                    break;
                case TurbulenceSpecification.KEpsilonStandard:
                case TurbulenceSpecification.KEpsilonRealizable:
                    dto.K = controls.ConvergenceControl;
                    dto.Epsilon = controls.ConvergenceControl;
                    dto.KMonitorOnly = controls.ConvergenceControl;
                    dto.EpsilonMonitorOnly = controls.ConvergenceControl;
                    break;
                case TurbulenceSpecification.KOmegaStandard:
                case TurbulenceSpecification.KOmegaGEKO:
                    dto.K = controls.ConvergenceControl;
                    dto.Omega = controls.ConvergenceControl;
                    dto.KMonitorOnly = controls.ConvergenceControl;
                    dto.OmegaMonitorOnly = controls.ConvergenceControl;
                    break;
            }

            dto.ComputeLocal = controls.ComputeLocalScale;
            dto.ComputeLocalScale = controls.ComputeLocalScale;
            dto.LocalScaling = controls.ComputeLocalScale;

            // In a thermal case the energy criterion reuses ConvergenceControl when local scaling
            // is on and uses the separate EnergyConvergenceControl otherwise. Non-thermal cases
            // leave IsThermal and the energy criterion unset.
            if (context.IsThermal())
            {
                dto.IsThermal = true;
                if (controls.ComputeLocalScale)
                {
                    dto.EnergyConvergenceCriteria = controls.ConvergenceControl;
                }
                else 
                {
                    dto.EnergyConvergenceCriteria = controls.EnergyConvergenceControl;
                }
            }

            dto.NumberOfIterations = controls.IterationControl;

            return dto;
        }

        private static bool NoHaltMonitors(SolveContext context, ConvergenceOption convergenceOption)
        {
            // Residual-only convergence returns true at once, without scanning any monitors.
            if (convergenceOption == ConvergenceOption.ResidualMonitorOnly)
            {
                return true;
            }

            // All returns true on an empty sequence, so a simulation with no boundary monitors, or
            // with none whose operation is Halt, counts as having no halt monitors.
            bool noControlMonitors = context.Simulation.PhysicsRegions
                .SelectMany(r => r.Value.PhysicsConditions.Select(o => o.Value.BaseDefinition))
                .OfType<BoundaryMonitor>()
                .All(m => m.MonitorOperation is not BoundaryMonitor.MonitorType.Halt);

            if (convergenceOption == ConvergenceOption.EngineeringMonitor)
            {
                // The engineering option also needs CreateAnyAutoMonitors to yield nothing, and a
                // single auto monitor is enough to make it return false.
                bool anyAutoMonitors = context.CreateAnyAutoMonitors().Any();
                return noControlMonitors && !anyAutoMonitors;
            }

            return noControlMonitors;
        }
    }
}
