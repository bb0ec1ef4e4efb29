// Stand-in for the solver client's datamodel: the case-wide entities (models, physics options,
// solution controls).
using System.Collections.Generic;
using Melmedex.Study.Fluent.Service.Datamodel.ConvergenceMonitors;

namespace Melmedex.Study.Fluent.Service.Datamodel
{
    public enum TurbulenceSpecification
    {
        Laminar,
        SpalartAllmaras,
        KEpsilonStandard,
        KEpsilonRealizable,
        KOmegaStandard,
        KOmegaGEKO,
        Rsm,
        LargeEddySimulation
    }

    public class RpDto : EntityDto
    {
        public RpDto(string name)
            : base(name)
        {
        }

        public int CurrentVersion { get; set; }
        public IList<MaterialDto> Materials { get; set; }
        public string GeomDomain { get; set; }
        public string PrimaryMaterial { get; set; }
        public bool IsThermal { get; set; }
        public TurbulenceSpecification TurbulenceModel { get; set; }
        public bool IsBuoyant { get; set; }
        public bool AnyCompressibleGas { get; set; }
        public bool HasMonitors { get; set; }
        public bool HasHaltingMonitors { get; set; }
        public string Monitors { get; set; }
        public string MonitorPlots { get; set; }
        public string MonitorConvergence { get; set; }
    }

    public class PhysicsOptionsDto : EntityDto
    {
        public PhysicsOptionsDto(string name)
            : base(name)
        {
        }

        public bool IsCompressibleGas { get; set; }
        public double OperatingPressure { get; set; }
        public double ReferenceTemperature { get; set; }
        public bool IncludeGravity { get; set; }
        public double XComponent { get; set; }
        public double YComponent { get; set; }
        public double ZComponent { get; set; }
        public bool IncludeBuoyancy { get; set; }
        public double OperatingTemperature { get; set; }
    }

    public class SolutionControlsDto : EntityDto
    {
        public SolutionControlsDto(string name)
            : base(name)
        {
        }

        public TurbulenceSpecification TurbulenceSpecification { get; set; }
        public ConvergenceOption ConvergenceOption { get; set; }
        public bool IsMonitorResidualsAndHaltUponConvergence { get; set; }
        public bool IsMonitorResidualsOnly { get; set; }
        public double Continuity { get; set; }
        public double XVelocity { get; set; }
        public double YVelocity { get; set; }
        public double ZVelocity { get; set; }
        public double Nut { get; set; }
        public double NutMonitorOnly { get; set; }
        public double K { get; set; }
        public double KMonitorOnly { get; set; }
        public double Epsilon { get; set; }
        public double EpsilonMonitorOnly { get; set; }
        public double Omega { get; set; }
        public double OmegaMonitorOnly { get; set; }
        public bool ComputeLocal { get; set; }
        public bool ComputeLocalScale { get; set; }
        public bool LocalScaling { get; set; }
        public bool IsThermal { get; set; }
        public double EnergyConvergenceCriteria { get; set; }
        public int NumberOfIterations { get; set; }
    }
}
