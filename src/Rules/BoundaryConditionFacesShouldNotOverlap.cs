/*
 * Reports boundary conditions that claim the same geometry face and fail when they do. The local
 * map records every face owned by flow, symmetry, wall, solid thermal wall and region-interface
 * conditions, together with the name of the location property that reached it. Region interfaces
 * whose two sides share a face are reported as soon as they are read. Faces with more than one
 * claimant then yield one result each. All results are gathered into a single aggregate.
 */
using System.Collections.Generic;
using System.Linq;
using Melmedex.Artemis.Common.Util;
using Melmedex.Artemis.Data.Contracts.Views;
using Melmedex.Artemis.Geometry.Data.Contracts.Views;
using Melmedex.Artemis.Rules.Contracts;
using Melmedex.Artemis.Rules.Contracts.RuleResults;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Coupling;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.Thermal;

namespace Melmedex.Artemis.Proxy.Fluent.Rules
{
    class BoundaryConditionFacesShouldNotOverlap : IValidatorRule<SimulationRuleContext>
    {
        private const string RuleId = nameof(BoundaryConditionFacesShouldNotOverlap);

        public RuleResult Run(SimulationRuleContext data)
        {
            if (data.GeometryView == null)
            {  // nothing to check as there is no geometry 
                return RuleResult.Ok;
            }

            // The key is a face. The value holds each condition claiming that face, paired with
            // the name of the location property (Location or Location2) that resolved to it.
            Dictionary<IFaceView, List<(PhysicsLocationBoundaryDto, string)>> faceToBoundaryMap = new Dictionary<IFaceView, List<(PhysicsLocationBoundaryDto, string)>>();

            // Resolves a location through the topology view and keeps only faces, so any other
            // topology entities in that location are dropped.
            IEnumerable<IFaceView> GetFaces(Melmedex.Artemis.Contracts.Data.Locations.Location location)
                => data.GeometryView.GetTopologyLocationView(location, data.SimulationView).OfType<IFaceView>();

            void AddToMap(PhysicsLocationBoundaryDto physicsLocationBoundary, IEnumerable<IFaceView> conditionFaces, string propertyPath)
            {
                foreach (IFaceView conditionFace in conditionFaces)
                {
                    // Appends rather than replaces, so a face claimed by several conditions builds
                    // one list holding all of them.
                    faceToBoundaryMap.EnsureExists(conditionFace).Add((physicsLocationBoundary, propertyPath));
                }
            }

            List<RuleResult> newRuleResults = new List<RuleResult>();
            List<PhysicsConditionDto> physicsConditions = data.SimulationView.PhysicsRegions.SelectMany(r => r.Value.PhysicsConditions.Select(o => o.Value.BaseDefinition)).ToList();
            // Only these four boundary kinds take part; any other FluidPhysicsBoundaryDto subtype
            // is left out of the overlap check.
            foreach (FluidPhysicsBoundaryDto condition in physicsConditions.OfType<FluidPhysicsBoundaryDto>().Where(b => b is Flow || b is Symmetry || b is Wall || b is SolidThermalWall))
            {
                AddToMap(condition, GetFaces(condition.Location), nameof(condition.Location));
            }

            foreach (RegionInterface regionInterface in physicsConditions.OfType<RegionInterface>())
            {
                List<IFaceView> faces = GetFaces(regionInterface.Location).ToList();
                List<IFaceView> faces2 = GetFaces(regionInterface.Location2).ToList();
                // A shared face between the two sides of one interface is reported here. The map
                // check below skips faces claimed only by interfaces, so it would not catch this
                // case.
                bool hasIntersectingFaces = faces.Intersect(faces2).Any();
                if (hasIntersectingFaces)
                {
                    newRuleResults.Add(new Incompatible(RuleId,
                        new RuleResultScope.Entity(regionInterface, nameof(regionInterface.Location)),
                        new RuleResultScope.Entity(regionInterface, nameof(regionInterface.Location2))));
                }

                // Both sides still go into the map, so a wall or flow boundary placed on an
                // interface face is caught below.
                AddToMap(regionInterface, faces, nameof(regionInterface.Location));
                AddToMap(regionInterface, faces2, nameof(regionInterface.Location2));
            }

            // A face claimed once passes. A face whose claimants are all region interfaces also
            // passes, for example two interfaces sharing a face.
            newRuleResults.AddRange(faceToBoundaryMap.Values
                .Where(value => value.Count > 1)
                .Where(value => !value.All(c => c.Item1 is RegionInterface))
                .Select(boundaries =>
            {
                // The first claimant becomes the singleton and the rest form the group. Face F
                // with [(W, Location), (B, Location), (I, Location2)] gives W.Location against
                // {B.Location, I.Location2}. Each face yields its own result, so two conditions
                // sharing three faces produce three Incompatible entries.
                var first = boundaries.First();
                RuleResultScope.Entity singleton = new RuleResultScope.Entity(first.Item1, first.Item2);
                RuleResultScope.EntityGroup entityGroup = new RuleResultScope.EntityGroup(boundaries.Skip(1).Select(b => new RuleResultScope.Entity(b.Item1, b.Item2)));
                return new Incompatible(RuleId, singleton, entityGroup);
            }));

            if (!newRuleResults.Any())
            {
                return RuleResult.Ok;
            }

            return new AggregateResult(RuleId, newRuleResults);
        }
    }
}
