// Stand-in for the host platform's simulation settings, with the defaults a new steady fluid
// simulation gets.
using Melmedex.Artemis.Contracts.Data.Settings;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric.Values;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Position.Vectors;

namespace Melmedex.Artemis.Contracts.Data.Settings
{
    public abstract class ArtemisSettingDto
    {
    }
}

namespace Melmedex.Artemis.Simulation.Contracts.Data.Settings
{
    public enum MidsideNodeSettings
    {
        Kept
    }

    public class GlobalModelingOptions : ArtemisSettingDto
    {
        public MidsideNodeSettings MidsideNodes { get; set; }
    }

    public class AimGlobalFidelitySettingDto : ArtemisSettingDto
    {
        public SizeFunction SizeFunctionMethod { get; set; }

        public abstract class SizeFunction
        {
            public class ProgramControlled : SizeFunction
            {
            }
        }
    }
}

namespace Melmedex.Artemis.Simulation.Contracts.Data.Settings.Fluid
{
    public class FluidSolverSettings : ArtemisSettingDto
    {
        public int NumberOfProcesses { get; set; } = 1;
    }

    public class SolutionControls : ArtemisSettingDto
    {
        public ConvergenceType ConvergenceOption { get; set; } = new ConvergenceType.NumericalResidual();

        /// <summary>
        /// The residual criterion of continuity, velocities and turbulence.
        /// </summary>
        public double ConvergenceControl { get; set; } = 1e-3;

        public double EnergyConvergenceControl { get; set; } = 1e-6;

        public int IterationControl { get; set; } = 100;

        public bool ComputeLocalScale { get; set; }

        public bool UseCromwellSolver { get; set; }

        public bool ConvertAllBodiesToZones { get; set; }

        public bool UseFluentMeshing { get; set; }

        public bool ConvertToPoly { get; set; }

        public bool ImproveMesh { get; set; } = true;

        public abstract class ConvergenceType
        {
            public class NumericalResidual : ConvergenceType
            {
            }

            public class UserHalt : ConvergenceType
            {
            }

            /// <summary>
            /// Halts on monitors that the solve creates itself, with this criterion.
            /// </summary>
            public class Engineering : ConvergenceType
            {
                public double ConvergenceControl { get; set; }
            }
        }
    }

    public class GravitySettings : ArtemisSettingDto
    {
        /// <summary>
        /// Null for no gravity.
        /// </summary>
        public CartesianVector Gravity { get; set; }

        /// <summary>
        /// Null for no buoyancy.
        /// </summary>
        public BuoyancySettings BuoyancySettings { get; set; }
    }

    public class BuoyancySettings
    {
        public Expression OperatingTemperature { get; set; } = new ValueAndUnit { Value = 293.15, Unit = "K" };
    }

    public class TurbulenceSettings : ArtemisSettingDto
    {
        public Model Specification { get; set; } = Model.Laminar;

        public enum Model
        {
            Laminar,
            OnePointSparlatAllmarasTurbulence,
            KEpsilonTurbulence,
            KOmegaTurbulence,
            ReynoldsStressTurbulence,
            LargeEddySimulation
        }
    }

    public class CompressibilitySettings : ArtemisSettingDto
    {
        public bool IsCompressible { get; set; }

        public Expression OperatingPressure { get; set; } = new ValueAndUnit { Value = 101325, Unit = "Pa" };
    }

    public class ReferenceValueSettings : ArtemisSettingDto
    {
        public Expression ReferenceTemperature { get; set; } = new ValueAndUnit { Value = 293.15, Unit = "K" };
    }
}
