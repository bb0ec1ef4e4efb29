// Stand-in for the host platform's fluid boundary conditions: flows, walls, symmetry, the thermal
// specifications that go with flows and walls, and solid thermal walls.
using System;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Position.Vectors;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Thermal.TransferMethods;

namespace Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions
{
    public abstract class FluidPhysicsBoundaryDto : PhysicsLocationBoundaryDto
    {
    }

    public class Flow : FluidPhysicsBoundaryDto
    {
        public FlowDirectionType FlowDirection { get; set; }

        /// <summary>
        /// Guid.Empty is the global reference frame.
        /// </summary>
        public Guid ReferenceFrame { get; set; }

        public abstract class FlowDirectionType
        {
            public class In : FlowDirectionType
            {
                public InFlowSpecificationType FlowSpecification { get; set; }
            }

            public class Out : FlowDirectionType
            {
                public FlowSpecificationType FlowSpecification { get; set; }
            }
        }

        /// <summary>
        /// What an inlet can be given by: every flow specification, plus swirl.
        /// </summary>
        public abstract class InFlowSpecificationType
        {
            public class SwirlComponents : InFlowSpecificationType
            {
                public Expression AngularSpeed { get; set; }

                public Expression AxialSpeed { get; set; }
            }
        }

        /// <summary>
        /// What an inlet or an outlet can be given by.
        /// </summary>
        public abstract class FlowSpecificationType : InFlowSpecificationType
        {
            public class MassFlow : FlowSpecificationType
            {
                public Expression MassFlowRate { get; set; }
            }

            public class NormalSpeed : FlowSpecificationType
            {
                public Expression NormalSpeedValue { get; set; }
            }

            public class Pressure : FlowSpecificationType
            {
                public Expression PressureValue { get; set; }

                /// <summary>
                /// Null when no fan is included.
                /// </summary>
                public Expression FanPressureRise { get; set; }
            }
        }
    }

    public class Wall : FluidPhysicsBoundaryDto
    {
        public FlowSpecificationType FlowSpecification { get; set; }

        /// <summary>
        /// Null for a stationary wall.
        /// </summary>
        public WallMotionType WallMotion { get; set; }

        /// <summary>
        /// Guid.Empty is the global reference frame.
        /// </summary>
        public Guid ReferenceFrame { get; set; }

        public abstract class FlowSpecificationType
        {
            public class NoSlip : FlowSpecificationType
            {
            }

            public class FrictionVelocity : FlowSpecificationType
            {
            }
        }

        public abstract class WallMotionType
        {
            /// <summary>
            /// Rotates about the z axis of the wall's reference frame.
            /// </summary>
            public class Rotating : WallMotionType
            {
                public Expression AngularSpeed { get; set; }
            }

            public class Translating : WallMotionType
            {
                public Expression TranslationalSpeed { get; set; }

                public CartesianVector MotionDirection { get; set; }
            }
        }
    }

    public class Symmetry : FluidPhysicsBoundaryDto
    {
    }
}

namespace Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.Thermal
{
    /// <summary>
    /// The temperature of the flow condition whose id is FluidCondition.
    /// </summary>
    public class FlowThermalSpecification : PhysicsConditionDto
    {
        public Guid FluidCondition { get; set; }

        public Expression Temperature { get; set; }
    }

    /// <summary>
    /// The heat transfer of the wall condition whose id is FluidCondition.
    /// </summary>
    public class WallThermalSpecification : PhysicsConditionDto
    {
        public Guid FluidCondition { get; set; }

        public HeatTransferMethod ThermalSpecification { get; set; }
    }

    public class SolidThermalWall : FluidPhysicsBoundaryDto
    {
        public HeatTransferMethod ThermalSpecification { get; set; }
    }
}

namespace Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Thermal.TransferMethods
{
    public abstract class HeatTransferMethod
    {
        public class ConvectionAndRadiation : HeatTransferMethod
        {
            public Expression RadiationTemperature { get; set; }

            public Expression Emissivity { get; set; }

            public Expression ConvectionTemperature { get; set; }

            public Expression HeatTransferCoefficient { get; set; }
        }

        public class ConvectionMethod : HeatTransferMethod
        {
            public Expression Temperature { get; set; }

            public Expression HeatTransferCoefficient { get; set; }
        }

        /// <summary>
        /// A total heat flow over the location.
        /// </summary>
        public class HeatFlowMethod : HeatTransferMethod
        {
            public Expression Magnitude { get; set; }
        }

        public class HeatFluxMethod : HeatTransferMethod
        {
            public Expression Magnitude { get; set; }
        }

        public class InsulatedMethod : HeatTransferMethod
        {
        }

        public class RadiationMethod : HeatTransferMethod
        {
            public Expression Temperature { get; set; }

            public Expression Emissivity { get; set; }
        }

        public class TemperatureMethod : HeatTransferMethod
        {
            public Expression Magnitude { get; set; }
        }
    }
}
