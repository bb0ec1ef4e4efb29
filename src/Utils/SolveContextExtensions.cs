/*
 * Extension methods on SolveContext that answer questions about the simulation being solved, and
 * none of them holds any state. Most fetch a typed setting with context.Simulation.GetSetting<T>()
 * and return one field of its Definition. Others flatten the physics regions and their conditions
 * into DTO sequences, which are handed to the monitor helpers together with any auto-created
 * monitors. The rest map topology locations to body and face ids and derive reference-frame axes
 * and origins. Every call reads the simulation again, so its results follow later changes to the
 * model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Melmedex.Artemis.Contracts.Data.Locations;
using Melmedex.Artemis.Contracts.Data.Objects;
using Melmedex.Artemis.Data.Contracts.Views;
using Melmedex.Artemis.Geometry.Data.Contracts.Views;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Position.Points;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Position.Vectors;
using Melmedex.Artemis.Simulation.Contracts.Data.Enums;
using Melmedex.Artemis.Simulation.Contracts.Data.Interfaces;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.AuxiliaryDefinitions.ReferenceFrames;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Coupling;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Artemis.Simulation.Contracts.Data.Settings.Fluid;
using Melmedex.JIDL.Grpc;
using Melmedex.Study.Fluent.Service.Datamodel;
using MaterialState = Melmedex.Artemis.Simulation.Contracts.Data.Enums.MaterialState;

namespace Melmedex.Artemis.Proxy.Fluent.Utils
{

    /// <summary>
    /// Extensions for simulation settings.
    /// </summary>
    public static class SolveContextExtensions
    {

        /// <summary>
        /// Gets number of processes to run with CFD Code.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static int GetNumberOfProcesses(this SolveContext context)
        {
            // The solver settings are looked up again on every call, so a changed process count is
            // seen at once.
            var setting = context.Simulation.GetSetting<FluidSolverSettings>();
            return setting.Definition.NumberOfProcesses;
        }

        /// <summary>
        /// Gets whether to use Cromwell solver.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static bool UseCromwellSolver(this SolveContext context)
        {
            // The flag is read straight from the solution controls, with no check on other
            // settings.
            var setting = context.Simulation.GetSetting<SolutionControls>();
            return setting.Definition.UseCromwellSolver;
        }

        /// <summary>
        /// Gets max number of iterations.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static int GetMaxIterations(this SolveContext context)
        {
            var setting = context.Simulation.GetSetting<SolutionControls>();
            // IterationControl holds the iteration cap, which is returned unchanged as the
            // maximum.
            return setting.Definition.IterationControl;
        }

        
        /// <summary>
        /// Returns the top-level ConvergenceControl of the solution controls, which is separate
        /// from the value held inside the engineering convergence option.
        /// </summary>
        internal static double GetNumericalConvergenceCriteria(this SolveContext context)
        {
            var setting = context.Simulation.GetSetting<SolutionControls>();
            return setting.Definition.ConvergenceControl;
        }

        
        internal static double GetEngineeringConvergenceCriteria(this SolveContext context)
        {
            var setting = context.Simulation.GetSetting<SolutionControls>();
            // The explicit cast throws InvalidCastException when ConvergenceOption holds another
            // type, such as NumericalResidual, so call this only after AutoCreateMonitors returns
            // true.
            var convergenceType = (SolutionControls.ConvergenceType.Engineering)setting.Definition.ConvergenceOption;
            return convergenceType.ConvergenceControl;
        }

        
        internal static bool ConvertAllBodiesToZones(this SolveContext context)
        {
            // Returns the solution-control flag as stored, with no reference to which physics
            // regions exist.
            var setting = context.Simulation.GetSetting<SolutionControls>();
            return setting.Definition.ConvertAllBodiesToZones;
        }

        
        internal static bool IsNumericalResidualConvergence(this SolveContext context)
        {
            var setting = context.Simulation.GetSetting<SolutionControls>();
            // A type test, so it is false when the option is null or is the engineering variant.
            return setting.Definition.ConvergenceOption is SolutionControls.ConvergenceType.NumericalResidual;
        }

        
        internal static bool UseFluentMeshing(this SolveContext context)
        {
            // Read from the solution controls, not from the fluid solver settings.
            var solutionControlSetting = context.Simulation.GetSetting<SolutionControls>();
            return solutionControlSetting.Definition.UseFluentMeshing;
        }

        
        internal static bool ImproveMesh(this SolveContext context)
        {
            var setting = context.Simulation.GetSetting<SolutionControls>();
            return setting.Definition.ImproveMesh;
        }

        
        /// <summary>
        /// Determines whether any client defined monitors are defined.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public static bool HasClientDefinedMonitors(this SolveContext context)
        {
            // Only the condition DTOs are checked here, and no auto-created monitors are passed
            // in.
            return GetPhysicsConditionDtos(context).AnyClientDefinedMonitors();
        }

        
        public static bool HasMonitors(this SolveContext context, IEnumerable<BoundaryMonitor> autos)
        {
            // autos is forwarded unchanged alongside the lazily built condition DTO sequence.
            return GetPhysicsConditionDtos(context).AnyMonitors(autos);
        }

        
        public static bool HasHaltingMonitors(this SolveContext context, IEnumerable<BoundaryMonitor> autos)
        {
            return GetPhysicsConditionDtos(context).AnyHaltingMonitors(autos);
        }

        
        public static string Monitors(this SolveContext context, IEnumerable<BoundaryMonitor> autos, Dictionary<string, string> zonesToIds)
        {
            // The lazy DTO query is materialized into a list before MakeMonitorSchemeCommand
            // builds the command string from it, the auto monitors and the zonesToIds map.
            return GetPhysicsConditionDtos(context).ToList().MakeMonitorSchemeCommand(autos, zonesToIds);
        }

        
        public static IEnumerable<BoundaryMonitor> CreateAnyAutoMonitors(this SolveContext context)
        {
            // A thin wrapper, so callers can obtain the autos passed to HasMonitors, Monitors and
            // MonitorPlots through this class.
            return context.CreateAutoMonitors();
        }

        public static string MonitorPlots(this SolveContext context, IEnumerable<BoundaryMonitor> autos)
        {
            // The same condition DTOs and autos as in Monitors feed the plot command.
            return GetPhysicsConditionDtos(context).MonitorPlots(autos);
        }

        
        public static string MonitorConvergence(this SolveContext context, IEnumerable<BoundaryMonitor> autos)
        {
            return GetPhysicsConditionDtos(context).MonitorConvergence(autos);
        }

        
        internal static bool AutoCreateMonitors(this SolveContext context)
        {
            var convergenceSettings = context.Simulation.GetSetting<SolutionControls>();
            // This is the same type test that makes the cast in GetEngineeringConvergenceCriteria
            // succeed, so a true result here guarantees that the cast works.
            return convergenceSettings.Definition.ConvergenceOption is SolutionControls.ConvergenceType.Engineering;
        }

        
        internal static bool ConvertToPoly(this SolveContext context)
        {
            var setting = context.Simulation.GetSetting<SolutionControls>();
            return setting.Definition.ConvertToPoly;
        }

        
        /// <summary>
        /// Gets whether solving a thermal enabled problem.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static bool IsThermal(this SolveContext context)
        {
            // True if at least one fluid physics region carries the Thermal flag, because
            // GetFluidPhysicsTypes ORs the flags of every region together.
            return context.Simulation.GetFluidPhysicsTypes().HasFlag(FluidPhysicsTypes.Thermal);
        }

        /// <summary>
        /// Gets whether the turbulence model of the simulation is laminar.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static bool IsLaminar(this SolveContext context)
        {
            // Goes through the mapping below, so an unmapped model throws here as well instead of
            // returning false.
            var userDefinedTurbulenceModel = context.GetTurbulenceModel();
            return userDefinedTurbulenceModel == TurbulenceSpecification.Laminar;
        }

        /// <summary>
        /// Converts the turbulence model of the simulation to a valid Fluent Service value.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static TurbulenceSpecification GetTurbulenceModel(this SolveContext context)
        {
            var setting = context.Simulation.GetSetting<TurbulenceSettings>();
            // Maps each settings model to the service enum; for example, KEpsilonTurbulence
            // becomes KEpsilonStandard. Any value not listed reaches the default branch and throws
            // InvalidOperationException.
            switch (setting.Definition.Specification)
            {
                case TurbulenceSettings.Model.Laminar:
                    return TurbulenceSpecification.Laminar;
                case TurbulenceSettings.Model.OnePointSparlatAllmarasTurbulence:
                    return TurbulenceSpecification.SpalartAllmaras;
                case TurbulenceSettings.Model.KEpsilonTurbulence:
                    return TurbulenceSpecification.KEpsilonStandard;
                case TurbulenceSettings.Model.KOmegaTurbulence:
                    return TurbulenceSpecification.KOmegaStandard;
                case TurbulenceSettings.Model.ReynoldsStressTurbulence:
                    return TurbulenceSpecification.Rsm;
                case TurbulenceSettings.Model.LargeEddySimulation:
                    return TurbulenceSpecification.LargeEddySimulation;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Gets whether solving a buoyant fluid.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static bool IsBuoyant(this SolveContext context)
        {
            var gravitySetting = context.Simulation.GetSetting<GravitySettings>();
            // Buoyancy depends only on BuoyancySettings being present; gravity settings without
            // them count as not buoyant.
            return gravitySetting.Definition.BuoyancySettings is not null;
        }

        /// <summary>
        /// Determines whether compressible fluid is solved.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static bool IsCompressible(this SolveContext context)
        {
            var compressibilitySetting = context.Simulation.GetSetting<CompressibilitySettings>();
            return compressibilitySetting.Definition.IsCompressible;
        }

        /// <summary>
        /// Determines whether the simulation has any gas materials.
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static bool AnyGas(this SolveContext context)
        {
            // Flattens every condition of every region, keeps only the MaterialAssignment items
            // and stops at the first Gaseous one. With no regions or no materials it returns
            // false.
            return context.Simulation.PhysicsRegions.SelectMany(
                r => r.Value.PhysicsConditions.Select(
                    o => o.Value.BaseDefinition)).OfType<MaterialAssignment>().Any(m => m.State == MaterialState.Gaseous);
        }

        /// <summary>
        /// Determine if solving a compressible fluid with gas material(s).
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        internal static bool AnyCompressibleGas(this SolveContext context)
        {
            // The && short-circuits, so the material scan runs only when the compressibility
            // setting is on.
            return IsCompressible(context) && AnyGas(context);
        }

        /// <summary>
        /// Gets the fluid specific physics types.
        /// </summary>
        /// <param name="simulationView"></param>
        /// <returns></returns>
        private static FluidPhysicsTypes GetFluidPhysicsTypes(this ISimulationView simulationView)
        {
            // Regions that are not FluidPhysicsRegion are skipped, and the flags are ORed together
            // starting from None. For example, one region with Fluid and one with Thermal gives
            // Fluid | Thermal, and no fluid regions gives None.
            return simulationView.PhysicsRegions.Values.Select(v => v.BaseDefinition)
                .OfType<FluidPhysicsRegion>()
                .Aggregate(FluidPhysicsTypes.None, (current, pRegion) => current | pRegion.PhysicsType);
        }

        public static ISet<ITopologyView> GetTopologyLocationView(this SolveContext context, Location location)
        {
            // The location is resolved against the geometry, with the simulation passed in as
            // well.
            return context.Geometry.GetTopologyLocationView(location, context.Simulation);
        }

        public static double GetLocationTotalFaceArea(this SolveContext context, Location location)
        {
            // Only face views contribute. Bodies and other topology in the set are ignored, and an
            // empty set sums to 0.
            return context.GetTopologyLocationView(location).OfType<IFaceView>().Sum(f => f.SurfaceArea);
        }

        public static List<uint> GetBodyIds<T>(this SolveContext context, T dto) where T : AimObjectDto, IHasLocation
        {
            // The generic overload only pulls Location from the DTO, so any object with a location
            // is accepted.
            return context.GetBodyIds(dto.Location);
        }

        public static List<uint> GetBodyIds(this SolveContext context, Location location)
        {
            // Only body views are kept. Their reference ids are cast to uint and listed in the
            // order the set enumerates them.
            return context.GetTopologyLocationView(location).OfType<IBodyView>()
                .Select(b => (uint)b.Reference.Id).ToList();
        }

        public static List<uint> GetFaceIds<T>(this SolveContext context, T dto) where T : AimObjectDto, IHasLocation
        {
            return context.GetFaceIds(dto.Location);
        }

        public static List<uint> GetFaceIds(this SolveContext context, Location location)
        {
            // The same as GetBodyIds, but filtering for face views.
            return context.GetTopologyLocationView(location).OfType<IFaceView>()
                .Select(b => (uint)b.Reference.Id).ToList();
        }

        public static List<ArtemisObjectDto> GetArtemisDtos(this SolveContext context)
        {
            // Region DTOs come first and condition DTOs follow, so the order of the list is fixed
            // by these two calls.
            var artemisObjectDtos = new List<ArtemisObjectDto>();
            artemisObjectDtos.AddRange(context.GetPhysicsRegionDtos());
            artemisObjectDtos.AddRange(context.GetPhysicsConditionDtos());
            return artemisObjectDtos;
        }

        public static IEnumerable<ArtemisObjectDto> GetPhysicsConditionDtos(this SolveContext context)
        {
            // Lazy: each enumeration walks the regions again, and every condition of every region
            // is included.
            return context.Simulation.PhysicsRegions.SelectMany(r => r.Value.PhysicsConditions.Select(o => o.Value.BaseDefinition));
        }

        public static IEnumerable<ArtemisObjectDto> GetPhysicsRegionDtos(this SolveContext context)
        {
            // Returns one DTO per physics region, in the order the region collection enumerates.
            return context.Simulation.PhysicsRegions.Select(v => v.Value.BaseDefinition);
        }

        public static bool AnyThermalInterfaceModels(this SolveContext context)
        {
            // The auxiliary definitions are scanned for any ThermalInterfaceModel. Any() stops at
            // the first match.
            return context.Simulation.AuxiliaryDefinitions.Values.Select(value => value.BaseDefinition).OfType<ThermalInterfaceModel>().Any();
        }

        public static IEnumerable<ThermalInterfaceModel> GetThermalInterfaceModels(this SolveContext context)
        {
            // The same filter as AnyThermalInterfaceModels, returned lazily.
            return context.Simulation.AuxiliaryDefinitions.Values.Select(value => value.BaseDefinition).OfType<ThermalInterfaceModel>();
        }

        /// <summary>
        /// Gets the z-axis vector of the reference frame with the given ID.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="referenceFrameId"></param>
        /// <returns></returns>
        public static Vector3 GetZAxisOfReferenceFrame(this SolveContext context, Guid referenceFrameId)
        {
            // Guid.Empty marks the global frame, whose z axis is the unit vector (0, 0, 1) and
            // needs no lookup.
            if (IsGlobalReferenceFrame(referenceFrameId))
            {
                return new Vector3(0, 0, 1);
            }

            var referenceFrame = context.Simulation
                .GetAuxiliaryDefintion<ReferenceFrame>(referenceFrameId).Definition;

            // If the first axis defines Z, or there is no second axis, the first axis direction is
            // returned whatever axis it defines.
            if (referenceFrame.FirstAxisOrientation.DefineAxis == AxisType.Zaxis ||
                referenceFrame.SecondAxisOrientation is null)
            {
                return referenceFrame.FirstAxisOrientation.DirectionVector.ToVector3();
            }

            // Reached only when a second axis exists and the first is not Z.
            if (referenceFrame.SecondAxisOrientation.DefineAxis == AxisType.Zaxis)
            {
                return referenceFrame.SecondAxisOrientation.DirectionVector.ToVector3();
            }

            // Here neither axis is Z. The one defining X is placed first, because the cross
            // product depends on order: X (1,0,0) crossed with Y (0,1,0) gives (0,0,1), and
            // reversing them gives (0,0,-1).
            CartesianVector rawXAxis;
            CartesianVector rawOtherAxis;

            if (referenceFrame.FirstAxisOrientation.DefineAxis == AxisType.Xaxis)
            {
                rawXAxis = referenceFrame.FirstAxisOrientation.DirectionVector;
                rawOtherAxis = referenceFrame.SecondAxisOrientation.DirectionVector;
            }
            else
            {
                rawXAxis = referenceFrame.SecondAxisOrientation.DirectionVector;
                rawOtherAxis = referenceFrame.FirstAxisOrientation.DirectionVector;
            }

            // The result is not normalized, so its length is the product of the two input lengths
            // times the sine of the angle between them.
            return rawXAxis.ToVector3().Cross(rawOtherAxis.ToVector3());
        }

        // For the global reference frame, the origin is simply the zero vector.
        public static Vector3 GetOriginOfReferenceFrame(this SolveContext context, Guid referenceFrameId)
        {
            if (IsGlobalReferenceFrame(referenceFrameId))
            {
                // The global frame has its origin at (0, 0, 0).
                return new Vector3(0, 0, 0);
            }

            // The cast throws if the stored origin is not a CartesianPoint. Each coordinate is
            // then converted with ToSI.
            var originCartesianPoint = (CartesianPoint)context.Simulation
                .GetAuxiliaryDefintion<ReferenceFrame>(referenceFrameId).Definition.Origin;
            return new Vector3(originCartesianPoint.X.ToSI(), originCartesianPoint.Y.ToSI(),
                originCartesianPoint.Z.ToSI());
        }

        /// <summary>
        /// Gets whether the given reference frame id is the guid of the global reference frame.
        /// </summary>
        /// <param name="referenceFrameId"></param>
        /// <returns></returns>
        private static bool IsGlobalReferenceFrame(Guid referenceFrameId)
        {
            // Only Guid.Empty counts as global, so any other id is looked up as an auxiliary
            // definition.
            return referenceFrameId == Guid.Empty;
        }

        /// <summary>
        /// Converts a cartesian vector into a vector3 object.
        /// </summary>
        /// <param name="cartesianVector"></param>
        /// <returns></returns>
        private static Vector3 ToVector3(this CartesianVector cartesianVector)
        {
            // Each component is converted with ToSI, so the vectors returned by the frame helpers
            // are in SI units.
            return new Vector3(cartesianVector.X.ToSI(), cartesianVector.Y.ToSI(), cartesianVector.Z.ToSI());
        }

        /// <summary>
        /// Indicates whether the given <see cref="RegionInterface"/> is between a solid and fluid.
        /// Note: this method does not apply for thermal only fluid / solid interfaces.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="ri"></param>
        /// <returns></returns>
        public static bool IsFluidSolidInterface(this SolveContext context, RegionInterface ri)
        {
            // Both lookups throw if an id matches no region or the region is not a
            // FluidPhysicsRegion.
            var r1 = context.GetPhysicsRegionView(ri.PhysicsRegion);
            var r2 = context.GetPhysicsRegionView(ri.PhysicsRegion2);
            // True when exactly one side carries the Fluid flag. Fluid–fluid and
            // non-fluid–non-fluid pairs both give false.
            return (r1.PhysicsType.HasFlag(FluidPhysicsTypes.Fluid) && !r2.PhysicsType.HasFlag(FluidPhysicsTypes.Fluid)) ||
                   (!r1.PhysicsType.HasFlag(FluidPhysicsTypes.Fluid) && r2.PhysicsType.HasFlag(FluidPhysicsTypes.Fluid));
        }

        /// <summary>
        /// Single throws if no region key equals the guid. The cast throws for region definitions
        /// of any other type.
        /// </summary>
        private static FluidPhysicsRegion GetPhysicsRegionView(this SolveContext context, Guid guid)
            => (FluidPhysicsRegion)context.Simulation.PhysicsRegions.Single(pr => pr.Key == guid).Value.BaseDefinition;
    }
}
