/*
 * Checks how ZoneUtils.BuildZonesAndMappings splits the example model into Fluent zones: flow
 * paths or one zone per body, solid bodies grouped by their material assignment, an energy source
 * on many bodies kept as one zone, and fluid sources given a zone of their own whose values reach
 * the settings file a solve writes. Most tests start from FourBodyModel and change one thing
 * before building zones. Zones are compared through compact "name:body,body" strings joined by
 * spaces, in the order they are returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melmedex.Artemis.Proxy.Fluent.DtoMapping;
using Melmedex.Artemis.Proxy.Fluent.Example;
using Melmedex.Artemis.Proxy.Fluent.Utils;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Position.Vectors;
using Melmedex.Artemis.Simulation.Contracts.Data.Enums;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Coupling;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Artemis.Simulation.Contracts.Data.Settings.Fluid;
using Xunit;
using static Melmedex.Artemis.Proxy.Fluent.Example.ExampleModel;

namespace Melmedex.Artemis.Proxy.Fluent.Tests
{
    public sealed class ZoneTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so every test gets a fresh host and
        /// folder, removed again by Dispose.
        /// </summary>
        private readonly TestHost _host = new TestHost();

        public void Dispose() => _host.Dispose();

        /// <summary>
        /// The example with a fluid body 3 joined to body 1 and a solid body 4 joined to the heat
        /// source's body 2, each by a region interface; the walls also cover a face of body 3.
        /// </summary>
        private ExampleModel FourBodyModel()
        {
            var model = _host.NewModel();
            model.Geometry.AddBody(3);
            model.Geometry.AddBody(4);
            // Faces 106 on body 1 and 301 on body 3 form the fluid interface below, and 204 on
            // body 2 and 401 on body 4 the solid one.
            model.Geometry.AddFace(106, 0.1, 1);
            model.Geometry.AddFace(301, 0.1, 3);
            model.Geometry.AddFace(302, 0.2, 3);
            model.Geometry.AddFace(204, 0.1, 2);
            model.Geometry.AddFace(401, 0.1, 4);
            model.FluidRegion.Location.BodyIds.Add(3);
            model.AirAssignment.Location.BodyIds.Add(3);
            model.SolidRegion.Location.BodyIds.Add(4);
            model.CopperAssignment.Location.BodyIds.Add(4);
            // Face 302 lies on body 3, so once body 3 is a zone of its own the walls touch two
            // zones instead of one.
            model.Walls.Location.FaceIds.Add(302);
            // PhysicsRegion2 is the same region, so each interface joins two bodies inside one
            // region.
            model.Add(model.FluidRegion, new RegionInterface { Location = Faces(106), Location2 = Faces(301), PhysicsRegion2 = model.FluidRegion.ObjectId });
            model.Add(model.SolidRegion, new RegionInterface { Location = Faces(204), Location2 = Faces(401), PhysicsRegion2 = model.SolidRegion.ObjectId });
            return model;
        }

        /// <summary>
        /// With ConvertAllBodiesToZones false, bodies 1 and 3 joined by the interface make one zone
        /// "fluid-thermal-1:1,3" and the walls map to one zone; with true they split and the walls
        /// map to two. Body 2 with the heat source stays apart in both cases.
        /// </summary>
        [Theory]
        [InlineData(false, "fluid-thermal-1:1,3 thermal-2:2 thermal-4:4", 1)]
        [InlineData(true, "fluid-thermal-1:1 fluid-thermal-3:3 thermal-2:2 thermal-4:4", 2)]
        public void VolumeZones_FollowFlowPathsOrBodies_WithTheSourceApart(bool zonePerBody, string volumeZones, int wallZones)
        {
            var model = FourBodyModel();
            model.Setting<SolutionControls>().ConvertAllBodiesToZones = zonePerBody;

            var zones = ZoneUtils.BuildZonesAndMappings(_host.Context(model, "zones"), out var mappings);

            var threeD = zones.Where(z => z.Is3D).ToList();
            Assert.Equal(volumeZones, string.Join(" ", threeD.Select(z => $"{z.Name}:{string.Join(",", z.Locations)}")));
            // Volume zone ids must run 1, 2, 3, … in the order the zones are returned.
            Assert.Equal(Enumerable.Range(1, threeD.Count), threeD.Select(z => z.Id));
            Assert.Same(model.HeatSource, threeD.Single(z => z.Name == "thermal-2").ObjectDto);
            Assert.Same(model.CopperAssignment, threeD.Single(z => z.Name == "thermal-4").ObjectDto);
            Assert.All(threeD.Where(z => z.Type == "fluid"), z => Assert.Same(model.AirAssignment, z.ObjectDto));
            // The mappings are keyed by the object's Fluent name and the kind "wall", and each
            // holds the zones that object maps to.
            Assert.Equal(wallZones, mappings[(model.Walls.ToFluentName(), "wall")].Count);
        }

        [Theory]
        [InlineData("one", "thermal-2:2,4", "copper")]
        [InlineData("two", "thermal-2:2 thermal-4:4", "second")]
        [InlineData("none", "thermal-2:2,4", "aluminum")]
        public void SolidRegion_JoinsConnectedBodiesUnderOneAssignment_ElseZonePerBody(string assignments, string solidZones, string material)
        {
            var model = FourBodyModel();
            // Clearing the source's bodies makes body 2 a plain solid body, which the first test
            // shows would otherwise be kept apart.
            model.HeatSource.Location = Bodies();
            var names = new Dictionary<string, string> { ["copper"] = model.CopperAssignment.ToFluentName(), ["aluminum"] = "aluminum" };
            if (assignments == "two")
            {
                model.CopperAssignment.Location = Bodies(2);
                names["second"] = model.Add(model.SolidRegion, new MaterialAssignment { Location = Bodies(4), MaterialId = model.CopperDefinition.ObjectId, State = MaterialState.Solid }).ToFluentName();
            }
            else if (assignments == "none")
            {
                model.CopperAssignment.Location = Bodies();
            }
            var context = _host.Context(model, "zones");

            var zones = ZoneUtils.BuildZonesAndMappings(context, out _);

            Assert.Equal(solidZones, string.Join(" ", zones.Where(z => z.Is3D && z.Type == "solid").Select(z => $"{z.Name}:{string.Join(",", z.Locations)}")));
            // Only the last mapped zone is checked, which is thermal-4 in the "two" case and the
            // single joined zone otherwise.
            Assert.Equal(names[material], ThreeDZoneMapper.Map(zones, context).Last().SolidMaterialName);
        }

        [Fact]
        public void SourceOnMoreBodiesThanTheSplitLimit_GetsOneZone()
        {
            var model = _host.NewModel();
            // Range(10, 21) gives the 21 bodies 10 to 30, all added to the fluid region and
            // covered by one source.
            var bodies = Enumerable.Range(10, 21).ToArray();
            foreach (var body in bodies)
            {
                model.Geometry.AddBody(body);
                model.FluidRegion.Location.BodyIds.Add(body);
            }
            var source = model.Add(model.FluidRegion, new FluidEnergySource { Location = Bodies(bodies), EnergySource = Q(10, "W/m^3") });

            var zones = ZoneUtils.BuildZonesAndMappings(_host.Context(model, "zones"), out _);

            // Locations are uint, so the ids are cast; all 21 bodies must stay in one zone in
            // their original order.
            Assert.Equal(bodies.Select(b => (uint)b), zones.Single(z => z.ObjectDto == source).Locations);
        }

        [Theory]
        [InlineData("momentum", "(momentum-source-x . 5)")]
        [InlineData("porosity", "(porosity . 0.4)")]
        public void FluidSource_GetsAZoneOfItsOwnWithItsValues_AndEveryZoneNamesAMaterial(string kind, string value)
        {
            var model = FourBodyModel();
            FluidPhysicsBoundaryDto source = kind == "momentum"
                ? new MomentumSource { Location = Bodies(3), Components = new CartesianVector { X = Q(5, "N/m^3"), Y = Q(0, "N/m^3"), Z = Q(0, "N/m^3") } }
                : new PorositySource
                {
                    Location = Bodies(3), Porosity = Q(0.4, ""), Media = new PorositySource.PorosityMedia.MediaId { Media = model.AirAssignment.ObjectId },
                    Specification = new PorositySource.PorositySpecifiction.IsotropicLoss { InertialResistance = Q(10, "1/m"), Permeability = Q(1e-6, "m^2") }
                };
            // The source on body 3 gives that body its own zone even with ConvertAllBodiesToZones
            // left off, leaving fluid-thermal-1 with only body 1.
            model.Add(model.FluidRegion, source);

            var zones = ZoneUtils.BuildZonesAndMappings(_host.Context(model, "zones"), out _);
            _host.Solve(model, "solve");

            Assert.Same(source, zones.Single(z => z.Name == "fluid-thermal-3").ObjectDto);
            Assert.Equal(new uint[] { 1 }, zones.Single(z => z.Name == "fluid-thermal-1").Locations);
            var settings = File.ReadAllText(_host.File("solve", "settings.set"));
            // If the entity is absent, IndexOf returns -1 and Substring throws, which fails the
            // test.
            var sourceZone = settings.Substring(settings.IndexOf("(entity \"fluid-thermal-3\" fluid-zone", StringComparison.Ordinal));
            // Cutting at the first newline followed by ")" limits the search to this zone's own
            // block, so a matching value elsewhere in the file cannot pass.
            Assert.Contains(value, sourceZone.Substring(0, sourceZone.IndexOf("\n)", StringComparison.Ordinal)));
            // Four is the volume zone count here: fluid-thermal-1, fluid-thermal-3, thermal-2 and
            // thermal-4.
            SolveTests.AssertEachZoneNamesAMaterialOfTheSettings(settings, 4);
        }
    }
}
