// Stand-in for the solver client's datamodel: a material entity.
using System.Collections.Generic;

namespace Melmedex.Study.Fluent.Service.Datamodel
{
    public enum MaterialState
    {
        Solid,
        Fluid
    }

    public class MaterialDto : EntityDto
    {
        public MaterialDto(string name)
            : base(name)
        {
        }

        public MaterialState State { get; set; }
        public bool IsFluid { get; set; }
        public string ChemicalFormula { get; set; }
        public IList<double> Density { get; set; }
        public double BuoyancyDensity { get; set; }
        public IList<double> SpecificHeatCp { get; set; }
        public IList<double> ThermalConductivity { get; set; }
        public IList<double> Viscosity { get; set; }
        public bool IsCompressibleGas { get; set; }
        public double MolarMass { get; set; }
        public bool IsBuoyant { get; set; }
        public double ThermalExpansivity { get; set; }
    }
}
