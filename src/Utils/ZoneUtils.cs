/*
 * Builds the zone list and names for a Fluent solve from the simulation's physics regions,
 * boundary conditions and region interfaces. Volume (3D) zones come first and hold body ids.
 * Boundary zones are then cut per attached volume zone and hold face ids, while each region
 * interface gives two face zones. BuildZonesAndMappings returns both kinds together with a map
 * from each boundary's base name and type to its split zone names. Later, GetZoneNameToRefIds
 * pairs zone names with reference ids, matching interface zones against the zone names Fluent
 * reports through the controller API and splitting them where Fluent has split them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Melmedex.Artemis.Common.Util;
using Melmedex.Artemis.Contracts.Data.Objects;
using Melmedex.Artemis.Data.Contracts.Views;
using Melmedex.Artemis.Geometry.Data.Contracts.Views;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Enums;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Coupling;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using static Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.PorositySource;
using static Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.Flow;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.Thermal;
using Melmedex.Study.Fluent.Service.Datamodel.Detail;
using Melmedex.Study.Fluent.Service.Impl;
using Melmedex.Study.Fluent.Service.Interface;

namespace Melmedex.Artemis.Proxy.Fluent.Utils
{
    public static partial class ZoneUtils
    {
        /// <summary>
        /// Describes one zone to create. Is3D marks volume zones, whose Locations are body ids; the
        /// other zones carry face ids.
        /// </summary>
        public class ZoneBuilderInfo
        {
            public ZoneBuilderInfo(string name, string type, List<uint> locations, bool is3D = false)
            {
                Name = name;
                Type = type;
                Locations = locations;
                Is3D = is3D;
            }

            public string Name { get; }
            public string Type { get; }
            public List<uint> Locations { get; }
            public bool Is3D { get; }
            public ArtemisObjectDto ObjectDto { get; set; }
            public int Index { get; set; }
            public int Id { get; set; }
        }

        private const int SplitBodyLimit = 20;
        /// <summary>
        /// For each flow, symmetry or wall boundary, creates one zone per volume zone its faces
        /// touch, named "&lt;base&gt;_&lt;volume zone name&gt;". Each base name and Fluent type is
        /// recorded in fluentMappings with the list of split names. Region interfaces add a
        /// "_side1" and a "_side2" interface zone from their two locations and get no mapping
        /// entry.
        /// </summary>
        private static IList<ZoneBuilderInfo> RegisterBoundaryZoneTypes(
            IList<ZoneBuilderInfo> threeDZones,
            SolveContext context,
            out Dictionary<(string fluentZoneName, string type), List<string>> fluentMappings
        )
        {
            var zones = new List<ZoneBuilderInfo>();
            fluentMappings = new Dictionary<(string fluentZoneName, string type), List<string>>();

            var dtos = context.GetPhysicsConditionDtos().ToList();

            foreach (var b in dtos.GetBoundaries())
            {
                var mappings = new List<string>();
                var zoneName = b.ToFluentName();
                var fluentType = b.TypeString();

                // A boundary whose faces touch volume zones V1 and V2 yields two zones,
                // "<base>_V1" and "<base>_V2", each with only its own faces.
                foreach (var (z, locations) in b.GatherZonesAttachedToLocations(threeDZones, context))
                {
                    var newZoneName = $"{zoneName}_{z.Name}";
                    zones.Add(new ZoneBuilderInfo(newZoneName, fluentType, locations));
                    mappings.Add(newZoneName);
                }

                // Dictionary.Add throws ArgumentException if two boundaries give the same base
                // name and type.
                fluentMappings.Add((zoneName, fluentType), mappings);
            }

            foreach (var regionInterface in dtos.OfType<RegionInterface>())
            {
                var interfaceZoneName = regionInterface.ToFluentName();
                zones.Add(new ZoneBuilderInfo(
                    $"{interfaceZoneName}_side1",
                    "interface",
                    context.GetFaceIds(regionInterface.Location)));
                zones.Add(new ZoneBuilderInfo(
                    $"{interfaceZoneName}_side2",
                    "interface",
                    context.GetFaceIds(regionInterface.Location2)));
            }

            return zones;
        }

        /// <summary>
        /// Chooses the Fluent boundary type from the flow direction and specification; a pressure
        /// specification with a fan pressure rise becomes a fan type. Any other combination throws
        /// NotSupportedException.
        /// </summary>
        private static string TypeString(this Flow flow)
        {
            return flow.FlowDirection switch
            {
                FlowDirectionType.In inflow => inflow.FlowSpecification switch
                {
                    FlowSpecificationType.NormalSpeed _ => "velocity-inlet",
                    InFlowSpecificationType.SwirlComponents _ => "velocity-inlet",
                    FlowSpecificationType.Pressure pressure => pressure.IncludeFanPressure()
                        ? "intake-fan"
                        : "pressure-inlet",
                    FlowSpecificationType.MassFlow _ => "mass-flow-inlet",
                    _ => throw new NotSupportedException(),
                },
                FlowDirectionType.Out outflow => outflow.FlowSpecification switch
                {
                    FlowSpecificationType.MassFlow _ => "mass-flow-outlet",
                    FlowSpecificationType.NormalSpeed _ => "velocity-inlet",
                    FlowSpecificationType.Pressure pressure => pressure.IncludeFanPressure()
                        ? "exhaust-fan"
                        : "pressure-outlet",
                    _ => throw new NotSupportedException()
                },
                _ => throw new NotSupportedException()
            };
        }

        /// <summary>
        /// A pressure specification counts as a fan only when FanPressureRise is set.
        /// </summary>
        public static bool IncludeFanPressure(this FlowSpecificationType.Pressure pressure)
        {
            return pressure.FanPressureRise != null;
        }

        /// <summary>
        /// The four boundary kinds let through by GetBoundaries all have a case here, so only other
        /// kinds reach the NotImplementedException.
        /// </summary>
        private static string TypeString(this FluidPhysicsBoundaryDto boundary)
        {
            return boundary switch
            {
                Flow flow => flow.TypeString(),
                Symmetry _ => "symmetry",
                Wall _ or SolidThermalWall _ => "wall",
                _ => throw new NotImplementedException()
            };
        }

        private static IEnumerable<FluidPhysicsBoundaryDto> GetBoundaries(this IEnumerable<ArtemisObjectDto> artemisDtos)
        {
            return artemisDtos
                .OfType<FluidPhysicsBoundaryDto>()
                .Where(b => b is Flow || b is Symmetry || b is Wall || b is SolidThermalWall);
        }

        /// <summary>
        /// Makes one volume zone per body in every physics region, with no grouping.
        /// </summary>
        private static IList<ZoneBuilderInfo> ZonePerBody(
            IReadOnlyDictionary<FluidPhysicsRegion, List<uint>> physicsRegionToBodiesMap
        )
        {
            var zones = new List<ZoneBuilderInfo>();
            foreach (var (physicsRegion, bodyIds) in physicsRegionToBodiesMap)
            {
                zones.AddRange(DividePhysicsRegionByBodies(physicsRegion, bodyIds));
            }

            return zones;
        }

        /// <summary>
        /// Fluid regions always go through DividePhysicsRegionBySourcesOnly. Other regions are
        /// split by material first. A single connected-body map, built from all region interfaces,
        /// is shared by every region.
        /// </summary>
        private static IList<ZoneBuilderInfo> ZonePerNamedRegion(
            IReadOnlyDictionary<FluidPhysicsRegion, List<uint>> physicsRegionToBodiesMap,
            SolveContext context
        )
        {
            var zones = new List<ZoneBuilderInfo>();
            var connectedBodyMap = CreateConnectedBodyMap(context);
            foreach (var (physicsRegion, bodyIds) in physicsRegionToBodiesMap)
            {
                var physicsRegionView = context.Simulation.GetPhysicsRegion<FluidPhysicsRegion>(physicsRegion.ObjectId);
                zones.AddRange(physicsRegion.PhysicsType.HasFlag(FluidPhysicsTypes.Fluid)
                    ? DividePhysicsRegionBySourcesOnly(physicsRegionView, bodyIds, connectedBodyMap, context)
                    : DividePhysicsRegionByMaterialAndSource(physicsRegionView, bodyIds, connectedBodyMap, context));
            }

            return zones;
        }

        private static IEnumerable<ZoneBuilderInfo> DividePhysicsRegionByMaterialAndSource(
            IPhysicsRegionView<FluidPhysicsRegion> physicsRegionView,
            List<uint> bodyIds,
            IReadOnlyDictionary<uint, HashSet<uint>> connectedBodies,
            SolveContext context)
        {
            // With zero or several material assignments in the region, each body becomes its own
            // zone; with exactly one, the region is divided as a fluid region would be.
            return physicsRegionView.PhysicsConditions.Select(o => o.Value.BaseDefinition).OfType<MaterialAssignment>()
                .Count() != 1
                ? DividePhysicsRegionByBodies(physicsRegionView.Definition, bodyIds)
                : DividePhysicsRegionBySourcesOnly(physicsRegionView, bodyIds, connectedBodies, context);
        }

        /// <summary>
        /// Builds an adjacency map of bodies joined by region interfaces, taken from the bodies of
        /// the faces on each interface side. Bodies that never take part in an interface get no
        /// key.
        /// </summary>
        private static Dictionary<uint, HashSet<uint>> CreateConnectedBodyMap(SolveContext context)
        {
            var bodyConnectionMap = new Dictionary<uint, HashSet<uint>>();
            var connections = context
                .Simulation
                .PhysicsRegions
                .SelectMany(r => r.Value.PhysicsConditions.Select(o => o.Value.BaseDefinition))
                .OfType<RegionInterface>();
            foreach (var connection in connections)
            {
                var location1Bodies = context.GetTopologyLocationView(connection.Location)
                    .OfType<IFaceView>()
                    .SelectMany(f => f.Bodies)
                    .Select(b => (uint)b.Reference.Id)
                    .ToHashSet();
                var location2Bodies = context.GetTopologyLocationView(connection.Location2)
                    .OfType<IFaceView>()
                    .SelectMany(f => f.Bodies)
                    .Select(b => (uint)b.Reference.Id)
                    .ToHashSet();

                RegisterConnections(location1Bodies, location2Bodies, bodyConnectionMap);
            }

            return bodyConnectionMap;
        }

        /// <summary>
        /// Links every body on one side to every body on the other, in both directions. With side 1
        /// = {1,2} and side 2 = {3}, the map gets 1→{3}, 2→{3} and 3→{1,2}. Bodies on the same side
        /// are not linked to each other by this call.
        /// </summary>
        private static void RegisterConnections(IReadOnlyCollection<uint> location1Bodies,
            IReadOnlyCollection<uint> location2Bodies, IDictionary<uint, HashSet<uint>> connectedBodies)
        {
            foreach (var b1 in location1Bodies)
            {
                // The indexer on the next line needs the key to be there.
                DictionaryUtil.EnsureExists(connectedBodies, b1);
                connectedBodies[b1].UnionWith(location2Bodies);
            }

            foreach (var b2 in location2Bodies)
            {
                DictionaryUtil.EnsureExists(connectedBodies, b2);
                connectedBodies[b2].UnionWith(location1Bodies);
            }
        }

        /// <summary>
        /// One zone per body, named from the region's physics type and the body id.
        /// </summary>
        private static IEnumerable<ZoneBuilderInfo> DividePhysicsRegionByBodies(
            FluidPhysicsRegion physicsRegion,
            IEnumerable<uint> bodyIds
        )
        {
            return bodyIds.Select(bodyId => new ZoneBuilderInfo(physicsRegion.ToFluentName(bodyId),
                physicsRegion.TypeString(),
                new List<uint> {bodyId}, true));
        }

        /// <summary>
        /// Each connected group of bodies becomes one volume zone, named after the first body of
        /// its set.
        /// </summary>
        private static IEnumerable<ZoneBuilderInfo> NonSourceFlowPathsAsZones(
            FluidPhysicsRegion physicsRegion,
            HashSet<uint> unCategorizedFlowPathBodies,
            IReadOnlyDictionary<uint, HashSet<uint>> connectedBodies
        )
        {
            return FindFlowPaths(unCategorizedFlowPathBodies, connectedBodies).Select(flowPath =>
                new ZoneBuilderInfo(physicsRegion.ToFluentName(flowPath.First()),
                    physicsRegion.TypeString(), flowPath.ToList(), true));
        }

        /// <summary>
        /// Splits the bodies into connected groups (flow paths) using the adjacency map. The
        /// caller's set is emptied as groups are removed from it. Bodies with no entry in the map
        /// each form a group of one.
        /// </summary>
        public static IEnumerable<HashSet<uint>> FindFlowPaths(
            HashSet<uint> unCategorizedFlowPathBodies,
            IReadOnlyDictionary<uint, HashSet<uint>> connectedBodies)
        {
            var flowPaths = new List<HashSet<uint>>();
            // Each pass takes any remaining body, collects every body reachable from it, then
            // removes that group. Every pass removes at least its first body, so the loop ends.
            while (unCategorizedFlowPathBodies.Count is not 0)
            {
                var firstBody = unCategorizedFlowPathBodies.First();
                var flowPath = new HashSet<uint> {firstBody};
                RecursivelyFindFlowPaths(firstBody, unCategorizedFlowPathBodies, flowPath, connectedBodies);
                flowPaths.Add(flowPath);
                unCategorizedFlowPathBodies.ExceptWith(flowPath);
            }

            return flowPaths;
        }

        /// <summary>
        /// Depth-first walk that adds every reachable, still uncategorized body to visited.
        /// </summary>
        private static void RecursivelyFindFlowPaths(
            uint current,
            HashSet<uint> unCategorizedBodies,
            HashSet<uint> visited,
            IReadOnlyDictionary<uint, HashSet<uint>> connectedBodies)
        {
            if (!connectedBodies.TryGetValue(current, out var connectedBodyIds))
            {
                return;
            }

            // These two calls narrow the neighbour set stored in connectedBodies in place. They
            // leave only unvisited bodies that are still uncategorized, so the recursion cannot
            // loop back on a cycle.
            connectedBodyIds.IntersectWith(unCategorizedBodies);
            connectedBodyIds.ExceptWith(visited);
            foreach (var connected in connectedBodyIds)
            {
                visited.Add(connected);
                RecursivelyFindFlowPaths(connected, unCategorizedBodies, visited, connectedBodies);
            }
        }

        /// <summary>
        /// Any region whose physics type has the Fluid flag is "fluid", even if other flags are
        /// set; all others are "solid".
        /// </summary>
        private static string TypeString(this FluidPhysicsRegion physicsRegion)
        {
            return physicsRegion.PhysicsType.HasFlag(FluidPhysicsTypes.Fluid) ? "fluid" : "solid";
        }

        /// <summary>
        /// Among the material assignments whose bodies include every body of the zone, picks the
        /// one whose state fits the zone: non-solid for fluid zones, solid for solid zones. Single
        /// throws if no assignment or more than one fits. Is3DZoneFluid throws for a zone that is
        /// not 3D.
        /// </summary>
        public static string SingleMaterialNameFor3DZone(this ZoneBuilderInfo zoneBuilder,
            Dictionary<MaterialAssignment, List<uint>> assignmentsToBodiesMap)
        {
            return assignmentsToBodiesMap.Where(kvp => !zoneBuilder.Locations.Except(kvp.Value).Any()).Single(
                kvp => (Is3DZoneFluid(zoneBuilder)
                    ? kvp.Key.State != MaterialState.Solid
                    : kvp.Key.State == MaterialState.Solid)).Key.ToFluentName();
        }

        /// <summary>
        /// ToDictionary throws if two zones share a name; the same holds for ZoneTypes.
        /// </summary>
        public static Dictionary<string, List<uint>> ZoneNamedSelections(this List<ZoneBuilderInfo> zones)
        {
            return zones.ToDictionary(z => z.Name, z => z.Locations);
        }

        public static Dictionary<string, string> ZoneTypes(this List<ZoneBuilderInfo> zones)
        {
            return zones.ToDictionary(z => z.Name, z => z.Type);
        }

        /// <summary>
        /// The volume zones must be built first, because boundary zones are split by the volume
        /// zone each boundary face's body falls in.
        /// </summary>
        public static List<ZoneBuilderInfo> BuildZonesAndMappings(SolveContext context,
            out Dictionary<(string fluentZoneName, string type), List<string>> fluentMappings)
        {
            var threeDZones = RegisterThreeDZoneTypes(context);
            var boundaryZones = RegisterBoundaryZoneTypes(threeDZones, context, out fluentMappings);

            var allZones = new List<ZoneBuilderInfo>();
            allZones.AddRange(threeDZones);
            allZones.AddRange(boundaryZones);
            return allZones;
        }

        /// <summary>
        /// Groups the boundary's face ids by the volume zone that holds the face's body. Each face
        /// must have exactly one body, and exactly one zone must hold that body, or Single throws.
        /// The keys are ZoneBuilderInfo instances, compared by reference.
        /// </summary>
        private static Dictionary<ZoneBuilderInfo, List<uint>> GatherZonesAttachedToLocations(
            this FluidPhysicsBoundaryDto boundary, IList<ZoneBuilderInfo> threeDZones, SolveContext context)
        {
            var zoneMap = new Dictionary<ZoneBuilderInfo, List<uint>>();
            foreach (var boundaryFace in context.GetTopologyLocationView(boundary.Location).OfType<IFaceView>())
            {
                var matchingZone = threeDZones.Single(z
                    => z.Locations.Contains(
                        (uint) boundaryFace.Bodies
                            .Single()
                            .Reference
                            .Id));

                zoneMap.EnsureExists(matchingZone);
                zoneMap[matchingZone].Add((uint) boundaryFace.Reference.Id);
            }

            return zoneMap;
        }

        /// <summary>
        /// Finds the one condition whose bodies include every location of the zone. The default
        /// KeyValuePair has a null Key, so no match returns false, while several matches make
        /// SingleOrDefault throw. A zone with no locations matches every entry.
        /// </summary>
        public static bool TryGetPhysicsCondition(this ZoneBuilderInfo zoneBuilder,
            Dictionary<FluidPhysicsBoundaryDto, List<uint>> physicsConditionToBodiesMap,
            out FluidPhysicsBoundaryDto physicsCondition)
        {
            physicsCondition = physicsConditionToBodiesMap
                .SingleOrDefault(kvp => !zoneBuilder.Locations.Except(kvp.Value).Any())
                .Key;
            return physicsCondition != null;
        }

        public static bool Is3DZoneFluid(this ZoneBuilderInfo zoneBuilder)
        {
            if (!zoneBuilder.Is3D)
            {
                throw new InvalidOperationException("This method can only be called for 3D zones");
            }

            return zoneBuilder.Type is "fluid";
        }

        /// <summary>
        /// Builds a name from the runtime type name and the ObjectId, then passes it through
        /// MakeFluentTopologyName.
        /// </summary>
        public static string ToFluentName(this AimObjectDto dto)
        {
            return FluentSchemeUtils.MakeFluentTopologyName($"{dto.GetType().Name} {dto.ObjectId}");
        }

        /// <summary>
        /// This overload takes precedence for RegionInterface and uses the "ri &lt;id&gt;" form,
        /// which is also used when only the id string is at hand.
        /// </summary>
        public static string ToFluentName(this RegionInterface dto)
        {
            return dto.ObjectId.ToString().ToRegionInterfaceFluentName();
        }

        public static string ToRegionInterfaceFluentName(this string regionInterfaceGuid)
        {
            return FluentSchemeUtils.MakeFluentTopologyName($"ri {regionInterfaceGuid}");
        }

        /// <summary>
        /// Uses the physics type's enum string and the body id, so each body in a region gets its
        /// own name.
        /// </summary>
        public static string ToFluentName(this FluidPhysicsRegion dto, uint bodyId)
        {
            return FluentSchemeUtils.MakeFluentTopologyName($"{dto.PhysicsType} {bodyId}");
        }

        public static string ToFluentMaterialName(this ThermalInterfaceModel dto)
        {
            return FluentSchemeUtils.MakeFluentTopologyName($"film material {dto.ObjectId}");
        }

        /// <summary>
        /// The default media maps to the literal "aluminum", which does not pass through
        /// MakeFluentTopologyName. A media id is built like the name of a MaterialAssignment, so it
        /// gives the same name when Media holds that assignment's ObjectId.
        /// </summary>
        public static string ToFluentName(this PorosityMedia porosityMedia)
        {
            return porosityMedia switch
            {
                PorosityMedia.DefaultMedia _ => "aluminum",
                PorosityMedia.MediaId mediaId => FluentSchemeUtils.MakeFluentTopologyName(
                    $"{nameof(MaterialAssignment)} {mediaId.Media}"),
                _ => throw new ArgumentOutOfRangeException(nameof(porosityMedia))
            };
        }

        /// <summary>
        /// Non-interface zones pass through as name and locations. Interface zones are set aside
        /// and resolved later against the zone names Fluent reports, and they are added after all
        /// other zones.
        /// </summary>
        public static IReadOnlyList<Tuple<string, IEnumerable<uint>>> GetZoneNameToRefIds(
            SolveContext context,
            List<ZoneBuilderInfo> zoneBuilderInfos,
            IControllerApi controllerApi)
        {
            var zoneMappingInfo = new List<Tuple<string, IEnumerable<uint>>>();
            var interfaceZones = new List<ZoneBuilderInfo>();

            foreach (var zoneBuilderInfo in zoneBuilderInfos)
            {
                if (zoneBuilderInfo.Type == "interface")
                {
                    interfaceZones.Add(zoneBuilderInfo);
                }
                else
                {
                    zoneMappingInfo.Add(new Tuple<string, IEnumerable<uint>>(zoneBuilderInfo.Name, zoneBuilderInfo.Locations));
                }
            }

            FillZoneMappingForInterfaceZones(interfaceZones, controllerApi, zoneBuilderInfos, context, ref zoneMappingInfo);

            return zoneMappingInfo;
        }

        /// <summary>
        /// Queries Fluent only when there are interface zones. The body-id map covers bodies in
        /// fluid physics region locations, and Dictionary.Add throws if one body appears in two
        /// regions.
        /// </summary>
        private static void FillZoneMappingForInterfaceZones(IEnumerable<ZoneBuilderInfo> interfaceZones, IControllerApi controllerApi, IEnumerable<ZoneBuilderInfo> allZones, SolveContext solveContext, ref List<Tuple<string, IEnumerable<uint>>> zoneMappingInfo)
        {
            if (interfaceZones.Any())
            {
                var zoneNameToZoneId = new QueryApi(controllerApi).GetZoneNameToZoneId();
                var volumeZones = allZones.Where(z => z.Is3D);
                var volumeZoneNameToLocations = volumeZones
                    .ToDictionary(v =>  v.Name, v => (IEnumerable<uint>) v.Locations);
                var bodyIdToBodyView = new Dictionary<uint, IBodyView>();

                foreach (var fluidPhysicsRegion in solveContext.GetArtemisDtos().OfType<FluidPhysicsRegion>())
                {
                    foreach (var bodyView in solveContext.Geometry.GetTopologyLocationView(fluidPhysicsRegion.Location, solveContext.Simulation).OfType<IBodyView>())
                    {
                        bodyIdToBodyView.Add((uint)bodyView.Reference.Id, bodyView);
                    }
                }

                foreach (var intfZone in interfaceZones)
                {
                    // Fluent zones count as candidates when their names contain the interface zone
                    // name, except those ending in "non-overlapping".
                    var fluentZoneNames = zoneNameToZoneId.Keys.Where(zn => zn.Contains(intfZone.Name) && !zn.EndsWith("non-overlapping")).ToArray();
                    switch (fluentZoneNames.Length)
                    {
                        case 0:
                            throw new InvalidOperationException($"{intfZone.Name} could not be mapped to any fluent zone.");
                        case 1:
                            zoneMappingInfo.Add(new Tuple<string, IEnumerable<uint>>(fluentZoneNames[0], intfZone.Locations));
                            break;
                        // With several candidates, each Fluent zone gets the faces still
                        // unassigned that belong to bodies of its parent volume zone. Earlier
                        // candidates take faces first, so no face is mapped twice. Faces that fit
                        // no candidate are left out.
                        default:
                        {
                            var locsToBeSeparated = new HashSet<uint>(intfZone.Locations);
                            foreach (var fluentZoneName in fluentZoneNames)
                            {
                                var splittedLocations = GetSplittedRegionInterfaceZoneLocations(locsToBeSeparated, fluentZoneName, bodyIdToBodyView, volumeZoneNameToLocations).ToList();
                                locsToBeSeparated.ExceptWith(splittedLocations);
                                zoneMappingInfo.Add(new Tuple<string, IEnumerable<uint>>(fluentZoneName, splittedLocations));
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the interface faces that lie on bodies of the Fluent zone's parent volume
        /// zone.
        /// </summary>
        private static IEnumerable<uint> GetSplittedRegionInterfaceZoneLocations(HashSet<uint> regionInterfaceSideLocations, string zoneName, IDictionary<uint, IBodyView> bodyIdToBodyView, IDictionary<string, IEnumerable<uint>> vzNameToBodies)
        {
            var bodyFaceLocations = GetFacesOfBodiesOfSplittedZone(zoneName, bodyIdToBodyView, vzNameToBodies);

            return regionInterfaceSideLocations.Where(face => bodyFaceLocations.Contains(face));
        }

        /// <summary>
        /// Finds the single volume zone whose name appears in the Fluent zone name and returns the
        /// faces of all its bodies. Bodies missing from the body-view map add no faces.
        /// </summary>
        private static HashSet<uint> GetFacesOfBodiesOfSplittedZone(string zoneName, IDictionary<uint, IBodyView> bodyIdToBodyView, IDictionary<string, IEnumerable<uint>> vzNameToBodies)
        {
            // The lookahead stops a name from matching when a digit follows it. With volume zones
            // "a1" and "a12", the name "a12_x" matches only "a12", not "a1".
            var parentVZName = vzNameToBodies.Keys.Where(vz => Regex.Match(zoneName, $"{vz}(?!\\d)").Success).ToList();

            if (parentVZName.Count == 0)
            { 
                throw new InvalidOperationException("Parent volume zone could not be found for region interface zone - " + zoneName + ".");
            }
            if (parentVZName.Count > 1)
            {
                throw new InvalidOperationException("More than 1 parent volume zones found for region interface zone - " + zoneName + ".");
            }

            if (!vzNameToBodies.TryGetValue(parentVZName.First(), out var bodiesIdsOfParentVZone))
            {
                throw new KeyNotFoundException("Body locations could not be found for region interface's mesh volume zone - " + parentVZName.First());
            }

            var faces = new HashSet<uint>();
            foreach (var bodyId in bodiesIdsOfParentVZone)
            {
                if (bodyIdToBodyView.TryGetValue(bodyId, out var bodyView))
                {
                    faces.UnionWith(bodyView.Faces.Select(f => (uint) f.Reference.Id));
                }
            }

            return faces;
        }
    }
}
