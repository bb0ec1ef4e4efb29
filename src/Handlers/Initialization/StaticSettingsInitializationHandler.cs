/*
 * Supplies the default setting objects for a static fluid simulation as a lazily enumerated
 * sequence of eight settings. They come in a fixed order: solver, gravity, solution controls,
 * turbulence, global modeling, global fidelity, compressibility and reference values. Six of them
 * are built with parameterless constructors and no further setup. Only the global modeling and
 * global fidelity settings set a field.
 */
using System.Collections.Generic;
using Melmedex.Artemis.Contracts.Data.Settings;
using Melmedex.Artemis.Proxy.Module.Contracts.Handlers.Initialization;
using Melmedex.Artemis.Simulation.Contracts.Data.Settings;
using Melmedex.Artemis.Simulation.Contracts.Data.Settings.Fluid;
using Melmedex.Artemis.Simulation.Contracts.Data.Simulation;

namespace Melmedex.Artemis.Proxy.Fluent.Handlers.Initialization
{
    /// <summary>
    /// The generic argument ties this handler to FluidSimulationOptions.Static, which is the type
    /// GenerateDefaultSettings receives.
    /// </summary>
    internal class StaticSettingsInitializationHandler : SettingInitializationHandler<FluidSimulationOptions.Static>
    {
        /// <summary>
        /// Each yield builds a fresh object, so enumerating the result twice gives separate
        /// instances. Callers receive the settings in the order of these yields.
        /// </summary>
        public override IEnumerable<ArtemisSettingDto> GenerateDefaultSettings(FluidSimulationOptions.Static options)
        {
            yield return GenerateDefaultSolverSettings();
            yield return GenerateDefaultGravitySettings();
            yield return GenerateDefaultSolutionControls();
            yield return GenerateDefaultTurbulenceSettings();
            yield return GenerateDefaultGlobalModelingOptions();
            yield return GenerateDefaultGlobalFidelitySettings();
            yield return GenerateDefaultCompressibilitySettings();
            yield return GenerateDefaultReferenceValueSettings();
        }
        private ReferenceValueSettings GenerateDefaultReferenceValueSettings()
        {
            return new ReferenceValueSettings();
        }

        private FluidSolverSettings GenerateDefaultSolverSettings()
        {
            return new FluidSolverSettings();
        }

        private GravitySettings GenerateDefaultGravitySettings()
        {
            return new GravitySettings();
        }

        private SolutionControls GenerateDefaultSolutionControls()
        {
            return new SolutionControls();
        }

        private TurbulenceSettings GenerateDefaultTurbulenceSettings()
        {
            return new TurbulenceSettings();
        }

        private GlobalModelingOptions GenerateDefaultGlobalModelingOptions()
        {
            // Sets midside nodes to Kept; the other modeling options keep their constructor
            // values.
            return new GlobalModelingOptions
            {
                MidsideNodes = MidsideNodeSettings.Kept,
            };
        }

        private AimGlobalFidelitySettingDto GenerateDefaultGlobalFidelitySettings()
        {
            // Leaves mesh sizing to program control; the other fidelity fields keep their
            // constructor values.
            return new AimGlobalFidelitySettingDto
            {
                SizeFunctionMethod = new AimGlobalFidelitySettingDto.SizeFunction.ProgramControlled(),
            };
        }

        private CompressibilitySettings GenerateDefaultCompressibilitySettings()
        {
            return new CompressibilitySettings();
        }
    }
}
