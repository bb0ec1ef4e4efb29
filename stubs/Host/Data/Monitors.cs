// Stand-in for the host platform's monitors: boundary, volume and point monitors.
using System;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric;

namespace Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions
{
    /// <summary>
    /// Monitors a variable on the condition whose id is FluidCondition (a boundary or a region
    /// interface).
    /// </summary>
    public class BoundaryMonitor : PhysicsConditionDto
    {
        public string Name { get; set; }

        public Guid FluidCondition { get; set; }

        public MonitoredVariableType MonitorVariable { get; set; }

        /// <summary>
        /// Null for a monitor that only reports.
        /// </summary>
        public MonitorType MonitorOperation { get; set; }

        public SpecifyLocation SpecializeMonitorLocation { get; set; }

        public enum MonitoredVariableType
        {
            Pressure,
            PressureMin,
            PressureMax,
            TotalPressure,
            TotalPressureMin,
            TotalPressureMax,
            MassFlowRate,
            VolumeFlowRate,
            VelocityMagnitude,
            VelocityMin,
            VelocityMax,
            Temperature,
            TemperatureMin,
            TemperatureMax,
            HeatFlux,
            HeatTransferCoefficient,
            DragFx,
            DragFy,
            DragFz
        }

        public abstract class MonitorType
        {
            /// <summary>
            /// Stops the run once the monitored value settles within ConvergenceTarget.
            /// </summary>
            public class Halt : MonitorType
            {
                public Expression ConvergenceTarget { get; set; }
            }
        }

        public abstract class SpecifyLocation
        {
            public class MonitorBoundary : SpecifyLocation
            {
            }

            public class MonitorFace : SpecifyLocation
            {
                public FaceLocation Location { get; set; }

                public enum FaceLocation
                {
                    FACE1,
                    FACE2,
                    FACE3,
                    FACE4,
                    FACE5,
                    FACE6
                }
            }
        }
    }

    public class VolumeMonitor : PhysicsConditionDto
    {
        public MonitoredVariableType MonitorVariable { get; set; }

        /// <summary>
        /// Null for a monitor that only reports.
        /// </summary>
        public MonitorType MonitorOperation { get; set; }

        public enum MonitoredVariableType
        {
            Pressure,
            TotalPressure,
            Temperature
        }

        public abstract class MonitorType
        {
            public class Halt : MonitorType
            {
                public Expression ConvergenceTarget { get; set; }
            }
        }
    }

    public class PointMonitor : PhysicsConditionDto
    {
    }
}
