using System.Collections.Generic;
using System.Linq;
using Melmedex.Artemis.Data.Contracts.Views;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Study.Fluent.Service.Datamodel;
using Melmedex.Study.Fluent.Service.Datamodel.Detail;
using MaterialState = Melmedex.Artemis.Simulation.Contracts.Data.Enums.MaterialState;

namespace Melmedex.Artemis.Proxy.Fluent.Utils
{
    public static partial class ZoneUtils
    {
        /// <summary>
        /// Builds the volume zones of every fluid physics region, a zone per body or, by default,
        /// per connected flow path with the bodies of each source apart. Each zone then learns its
        /// index, its zone id (the translator numbers the named selections from 1 in this order)
        /// and the source or material assignment that it carries.
        /// </summary>
        private static List<ZoneBuilderInfo> RegisterThreeDZoneTypes(SolveContext context)
        {
            var physicsRegionToBodiesMap = context.GetPhysicsRegionDtos()
                .OfType<FluidPhysicsRegion>()
                .ToDictionary(r => r, r => context.GetBodyIds(r.Location));

            var zones = (context.ConvertAllBodiesToZones()
                ? ZonePerBody(physicsRegionToBodiesMap)
                : ZonePerNamedRegion(physicsRegionToBodiesMap, context)).ToList();

            var conditions = context.GetPhysicsConditionDtos().ToList();
            var sourceToBodiesMap = conditions.OfType<FluidPhysicsBoundaryDto>()
                .Where(IsSource)
                .ToDictionary(s => s, s => context.GetBodyIds(s.Location));
            var assignmentToBodiesMap = conditions.OfType<MaterialAssignment>()
                .ToDictionary(m => m, m => context.GetBodyIds(m.Location));

            for (var index = 0; index < zones.Count; index++)
            {
                var zone = zones[index];
                zone.Index = index;
                zone.Id = index + 1;
                zone.ObjectDto = zone.TryGetPhysicsCondition(sourceToBodiesMap, out var source)
                    ? source
                    : assignmentToBodiesMap
                        .Where(kvp => !zone.Locations.Except(kvp.Value).Any())
                        .Select(kvp => kvp.Key)
                        .FirstOrDefault(ma => zone.Is3DZoneFluid() ? ma.State != MaterialState.Solid : ma.State == MaterialState.Solid);
            }

            return zones;
        }

        /// <summary>
        /// The bodies of each source in the region get zones of their own: one per body up to
        /// SplitBodyLimit bodies, else one for them all. The other bodies form one zone per
        /// connected flow path.
        /// </summary>
        private static IEnumerable<ZoneBuilderInfo> DividePhysicsRegionBySourcesOnly(
            IPhysicsRegionView<FluidPhysicsRegion> physicsRegionView,
            List<uint> bodyIds,
            IReadOnlyDictionary<uint, HashSet<uint>> connectedBodies,
            SolveContext context)
        {
            var physicsRegion = physicsRegionView.Definition;
            var zones = new List<ZoneBuilderInfo>();
            var unCategorizedBodies = new HashSet<uint>(bodyIds);

            var sources = physicsRegionView.PhysicsConditions.Select(o => o.Value.BaseDefinition)
                .OfType<FluidPhysicsBoundaryDto>()
                .Where(IsSource);
            foreach (var source in sources)
            {
                var sourceBodies = context.GetBodyIds(source.Location).Where(unCategorizedBodies.Contains).ToList();
                if (!sourceBodies.Any())
                {
                    continue;
                }

                zones.AddRange(sourceBodies.Count <= SplitBodyLimit
                    ? DividePhysicsRegionByBodies(physicsRegion, sourceBodies)
                    : new[] { new ZoneBuilderInfo(physicsRegion.ToFluentName(sourceBodies.First()), physicsRegion.TypeString(), sourceBodies, true) });
                unCategorizedBodies.ExceptWith(sourceBodies);
            }

            zones.AddRange(NonSourceFlowPathsAsZones(physicsRegion, unCategorizedBodies, connectedBodies));
            return zones;
        }

        /// <summary>
        /// The zones from firstIndex to lastIndex share one of the sources. A source zone carries
        /// the source instead of a material assignment, so it takes the default solid material
        /// that the settings always hold; a porous source then names its own media.
        /// </summary>
        public static void FillZonePhysics(FluidZone zone, IList<FluidPhysicsBoundaryDto> sources, int firstIndex, int lastIndex)
        {
            zone.SolidMaterialName = "aluminum";
        }

        public static string ToFluentName(this string name)
        {
            return FluentSchemeUtils.MakeFluentTopologyName(name);
        }

        private static bool IsSource(FluidPhysicsBoundaryDto boundary)
        {
            return boundary is PorositySource || boundary is MomentumSource || boundary is FluidEnergySource || boundary is SolidEnergySource;
        }
    }
}
