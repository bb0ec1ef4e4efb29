// Stand-in for the host platform's volume sources: porosity, momentum and energy sources on bodies.
using System;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Position.Points;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Position.Vectors;

namespace Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions
{
    public class PorositySource : FluidPhysicsBoundaryDto
    {
        public Expression Porosity { get; set; }

        public PorosityMedia Media { get; set; }

        public PorositySpecifiction Specification { get; set; }

        public PorousFrameDefinition FrameDefinition { get; set; }

        public abstract class PorosityMedia
        {
            public class DefaultMedia : PorosityMedia
            {
            }

            /// <summary>
            /// The material assignment whose material makes the porous media.
            /// </summary>
            public class MediaId : PorosityMedia
            {
                public Guid Media { get; set; }
            }
        }

        public abstract class PorositySpecifiction
        {
            public class DirectionalLoss : PorositySpecifiction
            {
                public CartesianVector InertialResistance { get; set; }

                public CartesianVector Permeability { get; set; }
            }

            public class IsotropicLoss : PorositySpecifiction
            {
                public Expression InertialResistance { get; set; }

                public Expression Permeability { get; set; }
            }
        }

        public abstract class PorousFrameDefinition
        {
            public class Conical : PorousFrameDefinition
            {
                public Expression ConeHalfAngle { get; set; }

                public CartesianVector ConeAxis { get; set; }

                public CartesianPoint PointOnConeAxis { get; set; }
            }

            public class Directional : PorousFrameDefinition
            {
                public CartesianVector Direction1 { get; set; }

                public CartesianVector Direction2 { get; set; }
            }
        }
    }

    public class MomentumSource : FluidPhysicsBoundaryDto
    {
        public CartesianVector Components { get; set; }
    }

    public class FluidEnergySource : FluidPhysicsBoundaryDto
    {
        public Expression EnergySource { get; set; }
    }

    public class SolidEnergySource : FluidPhysicsBoundaryDto
    {
        public Expression EnergySource { get; set; }
    }
}
