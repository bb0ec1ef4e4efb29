// Stand-in for the host platform's materials: material definitions with property sets per state,
// and the assignment of a material to bodies.
using System;
using System.Collections.Generic;
using Melmedex.Artemis.Contracts.Data.Locations;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric;
using Melmedex.Artemis.Simulation.Contracts.Data.Enums;
using Melmedex.Artemis.Simulation.Contracts.Data.Interfaces;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials.Properties.Definition;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics;

namespace Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials
{
    /// <summary>
    /// Assigns the material definition MaterialId, in the given state, to the bodies of Location.
    /// </summary>
    public class MaterialAssignment : PhysicsConditionDto, IHasLocation
    {
        public Location Location { get; set; }

        public Guid MaterialId { get; set; }

        public MaterialState State { get; set; }
    }

    /// <summary>
    /// An auxiliary definition holding one list of properties per state.
    /// </summary>
    public class MaterialDefinition : AimObjectDto
    {
        public List<MaterialPropertySet> SolidProperties { get; set; } = new List<MaterialPropertySet>();

        public List<MaterialPropertySet> LiquidProperties { get; set; } = new List<MaterialPropertySet>();

        public List<MaterialPropertySet> GasProperties { get; set; } = new List<MaterialPropertySet>();
    }
}

namespace Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials.Properties.Definition
{
    public abstract class MaterialPropertySet
    {
    }

    public class MaterialDensity : MaterialPropertySet
    {
        public Expression Density { get; set; }
    }

    public class MaterialViscosity : MaterialPropertySet
    {
        public Expression Viscosity { get; set; }
    }

    public class MaterialMolarMass : MaterialPropertySet
    {
        public Expression MolarMass { get; set; }
    }

    public class MaterialSpecificHeatConstantPressure : MaterialPropertySet
    {
        public Expression SpecificHeat { get; set; }
    }

    public class MaterialIsotropicThermalConductivity : MaterialPropertySet
    {
        public Expression IsotropicThermalConductivity { get; set; }
    }

    public class MaterialIsotropicThermalExpansionCoefficient : MaterialPropertySet
    {
        public Expression ThermalExpansionCoefficient { get; set; }
    }
}
