/*
 * Runs each of the three solve rules, taken from SolveOperationHandler by type name, against a new
 * example model for each test. xUnit creates a new instance per test, and Dispose releases the
 * host, so model changes never leak between tests. Each test changes the model, by adding
 * conditions, switching material state or turning settings on, and then expects either the shared
 * Ok instance or an Incompatible result. That result must name the right setting and the right set
 * of entities. Helpers flatten result scopes into a set of targets so that entity order does not
 * matter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Artemis.Contracts.Data.Objects;
using Melmedex.Artemis.Proxy.Fluent.Example;
using Melmedex.Artemis.Proxy.Fluent.Handlers.Operations;
using Melmedex.Artemis.Rules.Contracts;
using Melmedex.Artemis.Rules.Contracts.RuleResults;
using Melmedex.Artemis.Simulation.Contracts.Data.Enums;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials.Properties.Definition;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Coupling;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Artemis.Simulation.Contracts.Data.Settings.Fluid;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static Melmedex.Artemis.Proxy.Fluent.Example.ExampleModel;
using static Melmedex.Artemis.Rules.Contracts.RuleResults.RuleResult;

namespace Melmedex.Artemis.Proxy.Fluent.Tests
{
    public sealed class RuleTests : IDisposable
    {
        /// <summary>
        /// These names must equal the registered rule type names, because Run selects a rule by
        /// GetType().Name.
        /// </summary>
        private const string Overlap = "BoundaryConditionFacesShouldNotOverlap";
        private const string Buoyancy = "BuoyancyNeedsThermalExpansionCoefficient";
        private const string Compressibility = "CompressibilityNeedsThermalPhysicsAndGasAssignment";
        private readonly TestHost _host = new TestHost();
        private readonly ExampleModel _model;

        public RuleTests()
        {
            _model = _host.NewModel();
        }

        public void Dispose() => _host.Dispose();

        [Fact]
        public void OverlapIsOkForExampleAndWithoutGeometry()
        {
            // The unchanged example passes; a wall on face 101 would overlap, yet without a
            // geometry view the rule still returns Ok.
            Assert.Same(Ok, Run(Overlap));
            _model.Add(_model.FluidRegion, new Wall { Location = Faces(101) });
            Assert.Same(Ok, Run(Overlap, false));
        }

        [Fact]
        public void OverlapReportsEachFaceSharedByConditions()
        {
            // Faces 101 and 103 are already claimed by the inlet and by the walls, one each, so
            // the symmetry overlaps both.
            var symmetry = _model.Add(_model.FluidRegion, new Symmetry { Location = Faces(101, 103) });
            var results = Assert.IsType<AggregateResult>(Run(Overlap)).Results;
            // One result per shared face: one names the inlet and the symmetry, the other the
            // walls and the symmetry.
            Assert.Equal(2, results.Count);
            Assert.Contains(results, r => Named(r).SetEquals(new ArtemisObjectDto[] { _model.Inlet, symmetry }));
            Assert.Contains(results, r => Named(r).SetEquals(new ArtemisObjectDto[] { _model.Walls, symmetry }));
        }

        [Fact]
        public void OverlapReportsInterfaceSidesSharingAFace()
        {
            // The interface's first side already holds face 104, so adding 104 to Location2 makes
            // its two sides share a face.
            _model.Interface.Location2 = Faces(201, 104);
            var sides = Assert.IsType<Incompatible>(Assert.Single(Assert.IsType<AggregateResult>(Run(Overlap)).Results)).Scopes.Cast<RuleResultScope.Entity>();
            Assert.Equal(new[] { "Location", "Location2" }, sides.Select(s => s.PropertyPath));
            // Both scopes point at the same interface and differ only in property path.
            Assert.All(sides, s => Assert.Same(_model.Interface, s.Target));
        }

        [Fact]
        public void OverlapIgnoresFacesClaimedOnlyByInterfaces()
        {
            // Faces 104 and 201 are also held by the existing interface, but because only
            // interfaces claim them the rule reports nothing.
            _model.Add(_model.FluidRegion, new RegionInterface { Location = Faces(104), Location2 = Faces(201), PhysicsRegion2 = _model.SolidRegion.ObjectId });
            Assert.Same(Ok, Run(Overlap));
        }

        [Fact]
        public void BuoyancyOffIsOk() => Assert.Same(Ok, Run(Buoyancy));

        [Theory]
        [InlineData(MaterialState.Gaseous, MaterialState.Liquid)]
        [InlineData(MaterialState.Liquid, MaterialState.Gaseous)]
        public void BuoyancyNeedsCoefficientOfAssignedState(MaterialState state, MaterialState coefficientIn)
        {
            // The coefficient goes into the property set of the other state, so the state actually
            // assigned lacks it and the rule must flag the buoyancy setting and the air
            // assignment.
            Air().State = state;
            (coefficientIn == MaterialState.Liquid ? _model.AirDefinition.LiquidProperties : _model.AirDefinition.GasProperties).Add(Coefficient());
            Buoyant();
            AssertIncompatible(Run(Buoyancy), nameof(GravitySettings.BuoyancySettings), Air());
        }

        [Fact]
        public void BuoyancyWithCoefficientIsOk()
        {
            _model.AirDefinition.GasProperties.Add(Coefficient());
            Buoyant();
            Assert.Same(Ok, Run(Buoyancy));
        }

        [Fact]
        public void CompressibilityIsOkOnWithThermalGasOrOff()
        {
            // Compressibility on passes with the example's thermal regions and gas air; once it is
            // off, a non-thermal region and liquid air are also accepted.
            Compressible(true);
            Assert.Same(Ok, Run(Compressibility));
            Compressible(false);
            _model.FluidRegion.PhysicsType = FluidPhysicsTypes.Fluid;
            Air().State = MaterialState.Liquid;
            Assert.Same(Ok, Run(Compressibility));
        }

        [Fact]
        public void CompressibilityNeedsThermalFluidRegions()
        {
            // Turning only the fluid region non-thermal is expected to name both the fluid and the
            // solid region.
            Compressible(true);
            _model.FluidRegion.PhysicsType = FluidPhysicsTypes.Fluid;
            AssertIncompatible(Run(Compressibility), "IsCompressible", _model.FluidRegion, _model.SolidRegion);
        }

        [Fact]
        public void CompressibilityNeedsGasAssignment()
        {
            Compressible(true);
            Air().State = MaterialState.Liquid;
            // Liquid air is expected to make every material assignment of the model appear in the
            // result.
            AssertIncompatible(Run(Compressibility), "IsCompressible", Assignments().ToArray());
        }

        /// <summary>
        /// Single throws unless exactly one registered rule has this type name; geometry false
        /// passes a null geometry view.
        /// </summary>
        private RuleResult Run(string rule, bool geometry = true) => _host.Services.GetRequiredService<SolveOperationHandler>().Rules
            .Single(r => r.GetType().Name == rule)
            .Run(new SimulationRuleContext { SimulationView = _model.Simulation, GeometryView = geometry ? _model.Geometry : null });

        private void Buoyant() => _model.Setting<GravitySettings>().BuoyancySettings = new BuoyancySettings();

        private void Compressible(bool on) => _model.Setting<CompressibilitySettings>().IsCompressible = on;

        /// <summary>
        /// Collects the material assignments among the definitions of every condition in every
        /// region.
        /// </summary>
        private IEnumerable<MaterialAssignment> Assignments() => _model.Simulation.PhysicsRegions.Values
            .SelectMany(r => r.PhysicsConditions.Values.Select(c => c.Definition)).OfType<MaterialAssignment>();

        private MaterialAssignment Air() => Assignments().Single(a => a.MaterialId == _model.AirDefinition.ObjectId);

        /// <summary>
        /// An isotropic coefficient of 3.4e-3 1/K, enough for the buoyancy rule to pass when placed
        /// in the assigned state's properties.
        /// </summary>
        private static MaterialPropertySet Coefficient() => new MaterialIsotropicThermalExpansionCoefficient { ThermalExpansionCoefficient = Q(3.4e-3, "1/K") };

        /// <summary>
        /// Group scopes are expanded into their entities; other scope kinds, such as Setting,
        /// become null through as and are dropped.
        /// </summary>
        private static HashSet<ArtemisObjectDto> Named(RuleResult result) => ((Incompatible)result).Scopes
            .SelectMany(s => s is RuleResultScope.EntityGroup g ? g.Entities : new[] { s as RuleResultScope.Entity })
            .Where(e => e != null).Select(e => e.Target).ToHashSet();

        private static void AssertIncompatible(RuleResult result, string setting, params ArtemisObjectDto[] named)
        {
            // The first scope must be the setting scope with the given path; the named entities
            // are then compared as a set, with the result text as failure message.
            Assert.Equal(setting, Assert.IsType<RuleResultScope.Setting>(Assert.IsType<Incompatible>(result).Scopes[0]).PropertyPath);
            Assert.True(Named(result).SetEquals(named), result.ToString());
        }
    }
}
