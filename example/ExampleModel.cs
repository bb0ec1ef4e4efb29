/*
 * Builds one fluid-and-solid thermal case in memory and holds the pieces a solve needs. The
 * constructor first applies the given settings. It then lays out two bodies and their faces,
 * builds the mesh from that finished geometry, and registers materials and regions before any
 * condition that refers to them by ObjectId. Conditions go through Add, which gives each a fresh
 * id and its region, so a condition's id can be read only after its Add call returns. Later
 * objects, such as the thermal specifications, the interface model and the monitor, link to
 * earlier ones through those ids. CreateContext then hands the same simulation, geometry and mesh
 * to every run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Artemis.Contracts.Data.Locations;
using Melmedex.Artemis.Contracts.Data.Objects;
using Melmedex.Artemis.Contracts.Data.Settings;
using Melmedex.Artemis.Data.Contracts.Views;
using Melmedex.Artemis.Geometry.Data.Contracts.Views;
using Melmedex.Artemis.Mesh.Data.Contracts.Views;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric.Values;
using Melmedex.Artemis.Simulation.Contracts.Data.Enums;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials.Properties.Definition;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Coupling;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.Thermal;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Thermal.TransferMethods;
using Microsoft.Extensions.Logging;

namespace Melmedex.Artemis.Proxy.Fluent.Example
{
    /// <summary>
    /// The host's model: a fluid body (1) and a solid body (2) joined by a region interface,
    /// thermal, with an inlet, an outlet, walls, a heat source in the solid, a thermal interface
    /// model and a temperature monitor on the outlet.
    /// </summary>
    public class ExampleModel
    {
        /// <summary>
        /// Property initializers run before this body, so Simulation, Geometry, both regions and
        /// both material definitions already exist here. Each ExampleModel instance gets its own
        /// new Guids for them.
        /// </summary>
        public ExampleModel(IEnumerable<ArtemisSettingDto> settings)
        {
            // Settings are applied before anything else, in the order given.
            foreach (var setting in settings)
            {
                Simulation.SetSetting(setting);
            }

            // Faces 101 to 104 belong to body 1 and faces 201 and 202 to body 2, as the last
            // AddFace argument shows. The conditions below pick faces by these numbers. The mesh
            // is built only after all faces are added.
            Geometry.AddBody(1);
            Geometry.AddBody(2);
            Geometry.AddFace(101, 0.01, 1);
            Geometry.AddFace(102, 0.01, 1);
            Geometry.AddFace(103, 0.4, 1);
            Geometry.AddFace(104, 0.1, 1);
            Geometry.AddFace(201, 0.1, 2);
            Geometry.AddFace(202, 0.3, 2);
            Mesh = new MeshModel(Geometry, 1000);

            Simulation.AddAuxiliaryDefinition(AirDefinition);
            Simulation.AddAuxiliaryDefinition(CopperDefinition);
            // Both regions have the type FluidPhysicsRegion and differ by their flags: FluidRegion
            // carries Fluid | Thermal, while SolidRegion carries only Thermal.
            Simulation.AddPhysicsRegion(FluidRegion);
            Simulation.AddPhysicsRegion(SolidRegion);

            // The Gaseous state pairs with AirDefinition, which fills GasProperties. Copper,
            // further down, uses Solid with SolidProperties.
            AirAssignment = Add(FluidRegion, new MaterialAssignment { Location = Bodies(1), MaterialId = AirDefinition.ObjectId, State = MaterialState.Gaseous });
            Inlet = Add(FluidRegion, new Flow
            {
                Location = Faces(101),
                FlowDirection = new Flow.FlowDirectionType.In { FlowSpecification = new Flow.FlowSpecificationType.NormalSpeed { NormalSpeedValue = Q(2, "m/s") } }
            });
            // This must be built after Inlet's Add, because Inlet.ObjectId is assigned only there.
            // Built earlier, it would link to an id that was never set.
            Add(FluidRegion, new FlowThermalSpecification { FluidCondition = Inlet.ObjectId, Temperature = Q(20, "C") });
            Outlet = Add(FluidRegion, new Flow
            {
                Location = Faces(102),
                FlowDirection = new Flow.FlowDirectionType.Out { FlowSpecification = new Flow.FlowSpecificationType.Pressure { PressureValue = Q(0, "Pa") } }
            });
            Add(FluidRegion, new FlowThermalSpecification { FluidCondition = Outlet.ObjectId, Temperature = Q(20, "C") });
            Walls = Add(FluidRegion, new Wall { Location = Faces(103), FlowSpecification = new Wall.FlowSpecificationType.NoSlip() });
            Add(FluidRegion, new WallThermalSpecification
            {
                FluidCondition = Walls.ObjectId,
                ThermalSpecification = new HeatTransferMethod.ConvectionMethod { Temperature = Q(25, "C"), HeatTransferCoefficient = Q(10, "W/(m^2 K)") }
            });
            // Joins face 104 of body 1 to face 201 of body 2. Add sets PhysicsRegion to
            // FluidRegion, and PhysicsRegion2 names the solid side.
            Interface = Add(FluidRegion, new RegionInterface
            {
                Location = Faces(104), Location2 = Faces(201), PhysicsRegion2 = SolidRegion.ObjectId
            });
            // Halts on the outlet temperature with a 0.01 K target. It is tied to Outlet through
            // Outlet's id, not through a location.
            Add(FluidRegion, new BoundaryMonitor
            {
                Name = "Outlet temperature",
                FluidCondition = Outlet.ObjectId,
                MonitorVariable = BoundaryMonitor.MonitoredVariableType.Temperature,
                MonitorOperation = new BoundaryMonitor.MonitorType.Halt { ConvergenceTarget = Q(0.01, "K") },
                SpecializeMonitorLocation = new BoundaryMonitor.SpecifyLocation.MonitorBoundary()
            });

            CopperAssignment = Add(SolidRegion, new MaterialAssignment { Location = Bodies(2), MaterialId = CopperDefinition.ObjectId, State = MaterialState.Solid });
            // Face 202 gets a fixed 6 W heat flow, while HeatSource adds 1e5 W/m^3 over all of
            // body 2.
            Add(SolidRegion, new SolidThermalWall { Location = Faces(202), ThermalSpecification = new HeatTransferMethod.HeatFlowMethod { Magnitude = Q(6, "W") } });
            HeatSource = Add(SolidRegion, new SolidEnergySource { Location = Bodies(2), EnergySource = Q(1e5, "W/m^3") });

            // This is not a physics condition, so it skips Add: it sets its own ObjectId, has no
            // region and is registered as an auxiliary definition. It must come after Interface's
            // Add to pick up that id.
            InterfaceModel = new ThermalInterfaceModel
            {
                ObjectId = Guid.NewGuid(),
                RegionInterface = Interface.ObjectId,
                Thickness = Q(0.5, "mm"),
                Conductance = Q(2000, "W/(m^2 K)"),
                HeatGenerationRate = Q(50, "W/m^2")
            };
            Simulation.AddAuxiliaryDefinition(InterfaceModel);
        }

        public SimulationView Simulation { get; } = new SimulationView(Guid.NewGuid());
        public GeometryModel Geometry { get; } = new GeometryModel();
        public MeshModel Mesh { get; }

        public FluidPhysicsRegion FluidRegion { get; } = new FluidPhysicsRegion
        {
            ObjectId = Guid.NewGuid(), PhysicsType = FluidPhysicsTypes.Fluid | FluidPhysicsTypes.Thermal, Location = Bodies(1)
        };

        public FluidPhysicsRegion SolidRegion { get; } = new FluidPhysicsRegion
        {
            ObjectId = Guid.NewGuid(), PhysicsType = FluidPhysicsTypes.Thermal, Location = Bodies(2)
        };

        public MaterialDefinition AirDefinition { get; } = new MaterialDefinition
        {
            ObjectId = Guid.NewGuid(),
            GasProperties = new List<MaterialPropertySet>
            {
                new MaterialDensity { Density = Q(1.2, "kg/m^3") },
                new MaterialViscosity { Viscosity = Q(1.8e-5, "Pa s") },
                new MaterialSpecificHeatConstantPressure { SpecificHeat = Q(1006, "J/(kg K)") },
                new MaterialIsotropicThermalConductivity { IsotropicThermalConductivity = Q(0.026, "W/(m K)") },
                new MaterialMolarMass { MolarMass = Q(0.029, "kg/mol") }
            }
        };

        public MaterialDefinition CopperDefinition { get; } = new MaterialDefinition
        {
            ObjectId = Guid.NewGuid(),
            SolidProperties = new List<MaterialPropertySet>
            {
                new MaterialDensity { Density = Q(8900, "kg/m^3") },
                new MaterialSpecificHeatConstantPressure { SpecificHeat = Q(385, "J/(kg K)") },
                new MaterialIsotropicThermalConductivity { IsotropicThermalConductivity = Q(400, "W/(m K)") }
            }
        };

        public MaterialAssignment AirAssignment { get; }
        public MaterialAssignment CopperAssignment { get; }
        public Flow Inlet { get; }
        public Flow Outlet { get; }
        public Wall Walls { get; }
        public RegionInterface Interface { get; }
        public SolidEnergySource HeatSource { get; }
        public ThermalInterfaceModel InterfaceModel { get; }

        /// <summary>
        /// Returns the Definition stored in Simulation for setting type T. Program reads
        /// SolutionControls and TurbulenceSettings this way and edits them after construction.
        /// </summary>
        public T Setting<T>() where T : ArtemisSettingDto => Simulation.GetSetting<T>().Definition;

        /// <summary>
        /// Each call makes a new context over the same Simulation, Geometry and Mesh, so runs
        /// differ only in output folder and logger.
        /// </summary>
        public SolveContext CreateContext(string outputDirectory, ILogger logger) => new SolveContext
        {
            Simulation = Simulation, Geometry = Geometry, Mesh = Mesh, OutputDirectory = outputDirectory, Logger = logger
        };

        /// <summary>
        /// Adds a condition under the region, with a new id.
        /// </summary>
        public T Add<T>(FluidPhysicsRegion region, T condition) where T : PhysicsConditionDto
        {
            // Overwrites any ObjectId and PhysicsRegion already on the condition, so passing the
            // same object again changes its id and region.
            condition.ObjectId = Guid.NewGuid();
            condition.PhysicsRegion = region.ObjectId;
            Simulation.AddPhysicsCondition(condition);
            return condition;
        }

        /// <summary>
        /// Static, like Bodies and Faces, so that property initializers such as FluidRegion can
        /// call it; initializers may not use instance members. Q(20, "C") stores 20 and "C" as
        /// given, with no conversion.
        /// </summary>
        public static ValueAndUnit Q(double value, string unit) => new ValueAndUnit { Value = value, Unit = unit };

        /// <summary>
        /// Copies the ids into a new list and sets only BodyIds, just as Faces sets only FaceIds.
        /// Bodies() with no ids gives an empty list.
        /// </summary>
        public static Location Bodies(params int[] ids) => new Location { BodyIds = ids.ToList() };

        public static Location Faces(params int[] ids) => new Location { FaceIds = ids.ToList() };
    }
}
