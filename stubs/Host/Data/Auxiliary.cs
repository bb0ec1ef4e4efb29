// Stand-in for the host platform's auxiliary definitions: reference frames and thermal interface
// models.
using System;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Position.Points;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Position.Vectors;
using Melmedex.Artemis.Simulation.Contracts.Data.Enums;

namespace Melmedex.Artemis.Simulation.Contracts.Data.Objects.AuxiliaryDefinitions.ReferenceFrames
{
    /// <summary>
    /// A local frame: an origin and one or two axes, each named by the axis it defines.
    /// </summary>
    public class ReferenceFrame : AimObjectDto
    {
        public Point Origin { get; set; }

        public AxisOrientation FirstAxisOrientation { get; set; }

        /// <summary>
        /// Null when only one axis is given.
        /// </summary>
        public AxisOrientation SecondAxisOrientation { get; set; }
    }

    public class AxisOrientation
    {
        public AxisType DefineAxis { get; set; }

        public CartesianVector DirectionVector { get; set; }
    }
}

namespace Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid
{
    /// <summary>
    /// A thin film on the region interface whose id is RegionInterface.
    /// </summary>
    public class ThermalInterfaceModel : AimObjectDto
    {
        public Guid RegionInterface { get; set; }

        public Expression Thickness { get; set; }

        public Expression Conductance { get; set; }

        public Expression HeatGenerationRate { get; set; }
    }
}
