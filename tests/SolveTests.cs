/*
 * Runs the solve and save handlers end to end on the test host's example model and inspects the
 * files they write. ExampleSolve is a class fixture: it solves once with engineering convergence,
 * four iterations and k-epsilon turbulence, then reads settings.set and project.cas.h5 a single
 * time. Every SolveTests test asserts on those shared texts, so none of them may change the model.
 * SolveVariantTests builds a host per test for runs that need their own model or conditions: a
 * second interface, a comma-decimal culture, an angular speed, the save handler, the CPU solver or
 * a model without materials. Regex helpers pull zone-material links and wall values out of the
 * texts.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Melmedex.Artemis.Common.Fluent.SolveData.Instances;
using Melmedex.Artemis.Data.Contracts.State.Operations;
using Melmedex.Artemis.Data.Contracts.Views;
using Melmedex.Artemis.Geometry.Data.Contracts.Views;
using Melmedex.Artemis.Mesh.Data.Contracts.Views;
using Melmedex.Artemis.Module.Contracts.Handlers.Operations;
using Melmedex.Artemis.Proxy.Fluent.Example;
using Melmedex.Artemis.Proxy.Fluent.Handlers.Operations;
using Melmedex.Artemis.Proxy.Fluent.Utils;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Enums;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Coupling;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Artemis.Simulation.Contracts.Data.Operations;
using Melmedex.Artemis.Simulation.Contracts.Data.Settings.Fluid;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using static Melmedex.Artemis.Proxy.Fluent.Example.ExampleModel;

namespace Melmedex.Artemis.Proxy.Fluent.Tests
{
    /// <summary>
    /// One solve of the example model under engineering convergence with k-epsilon turbulence.
    /// </summary>
    public sealed class ExampleSolve : IDisposable
    {
        /// <summary>
        /// Host is already set here, because property initialisers run before the constructor body.
        /// </summary>
        public ExampleSolve()
        {
            Model = Host.NewModel();
            var controls = Model.Setting<SolutionControls>();
            controls.ConvergenceOption = new SolutionControls.ConvergenceType.Engineering { ConvergenceControl = 1e-3 };
            controls.IterationControl = 4;
            Model.Setting<TurbulenceSettings>().Specification = TurbulenceSettings.Model.KEpsilonTurbulence;
            Runtime = Host.Solve(Model, "solve");
            // Escaped quotes are turned back into plain quotes so the tests can search with
            // ordinary quoted fragments.
            Settings = File.ReadAllText(Host.File("solve", "settings.set")).Replace("\\\"", "\"");
            Case = File.ReadAllText(Host.File("solve", "project.cas.h5"));
        }

        public TestHost Host { get; } = new TestHost();
        public ExampleModel Model { get; }
        public OperationRuntime Runtime { get; }
        public string Settings { get; }
        public string Case { get; }

        public void Dispose() => Host.Dispose();
    }

    public class SolveTests : IClassFixture<ExampleSolve>
    {
        private readonly ExampleSolve _solve;

        public SolveTests(ExampleSolve solve)
        {
            _solve = solve;
        }

        [Fact]
        public void Solve_WritesTheModelsMaterialsBoundariesZonesAndValuesInSI()
        {
            var settings = _solve.Settings;
            // Each fragment must appear exactly as written, including number format and brackets,
            // so a change in how values are printed breaks this test.
            foreach (var expected in new[]
            {
                $"(entity \"{_solve.Model.AirAssignment.ToFluentName()}\" material", "(density . (1.2))", "(specific-heat-cp . (1006))",
                $"(entity \"{_solve.Model.Inlet.ToFluentName()}\" inlet", "(normal-speed . (2))", "(temperature . (293.15))",
                "(convection-temperature . 298.15)", "(heat-flux . (20))", "(energy-source . 100000)", "(thermal-conductivity . (1))",
                "(zone 1 \"fluid-thermal-1\" fluid)", "(zone 2 \"thermal-2\" solid)", "(k . 0.001)", "(epsilon . 0.001)"
            })
            {
                Assert.Contains(expected, settings);
            }

            // The example has one fluid and one solid zone.
            AssertEachZoneNamesAMaterialOfTheSettings(settings, 2);
        }

        /// <summary>
        /// The settings hold that many fluid or solid zones, and each names a material entity
        /// that the settings hold.
        /// </summary>
        internal static void AssertEachZoneNamesAMaterialOfTheSettings(string settings, int zones)
        {
            // Captures the quoted name after each solid-material-name; the match count must equal
            // the zone count.
            var materials = Regex.Matches(settings, "\\(solid-material-name \\. \"([^\"]+)\"\\)").Select(m => m.Groups[1].Value).ToList();
            Assert.Equal(zones, materials.Count);
            Assert.All(materials, m => Assert.Contains($"(entity \"{m}\" material", settings));
        }

        [Fact]
        public void Solve_WritesEachAutoAndUserMonitorWithSurfaceIdsConvergenceAndPlot()
        {
            var settings = _solve.Settings;
            // Each of the eight monitor names must appear three times: in a report definition with
            // surface ids, in a report-defs list, and as a dotted report-defs pair.
            foreach (var name in new[] { "t-m0", "t-m1", "p-m2", "tp-m3", "ns-m4", "ns-m5", "p-m6", "hf-m7" })
            {
                // The lazy [^\n]*? keeps the match within one line, so the surface-ids must belong
                // to this monitor's definition.
                Assert.Matches($"\\(\\(name \\. \"{name}\"\\) \\(report-definition [^\\n]*?\\(surface-ids \\d+", settings);
                Assert.Contains($"(report-defs \"{name}\")", settings);
                Assert.Contains($"(report-defs . \"{name}\")", settings);
            }
            // At least one monitor must use the interface's source-side surface.
            Assert.Matches($"\\(surface-names {ZoneUtils.ToFluentName(_solve.Model.Interface)}-src", settings);
        }

        [Fact]
        public void Solve_ImprovesTheMeshPublishesEachIterationSavesCaseAndDataAndRegistersEveryZone()
        {
            // One progress entry per iteration, 1 to 4, matching IterationControl = 4 set by the
            // fixture.
            Assert.Equal(new[] { 1, 2, 3, 4 }, _solve.Runtime.Progress.Select(p => p.Iteration));
            Assert.Contains("(iterations . 4)", _solve.Case);
            Assert.Contains("(mesh-improved . #t)", _solve.Case);
            Assert.Contains("(energy-robustness . #t)", _solve.Case);

            // Casts to the concrete manager to reach its records and picks this solve's record by
            // output directory.
            var record = ((FluentSolveDataInstanceManager)_solve.Host.Services.GetRequiredService<IFluentSolveDataInstanceManager>()).Records
                .Single(r => r.OutputDirectory == Path.Combine(_solve.Host.Root, "solve"));
            var zones = Regex.Matches(_solve.Settings, "\\(zone \\d+ \"([^\"]+)\"").Select(m => m.Groups[1].Value);
            // Both lists are sorted, so order is ignored, but duplicates and missing zones still
            // fail.
            Assert.Equal(zones.OrderBy(z => z), record.ZoneMapping.Select(z => z.Item1).OrderBy(z => z));
            var interfaceName = ZoneUtils.ToFluentName(_solve.Model.Interface);
            // The interface's first side maps to face 104 and its second side to face 201.
            Assert.Equal(new uint[] { 104 }, record.ZoneMapping.Single(z => z.Item1 == interfaceName + "_side1").Item2);
            Assert.Equal(new uint[] { 201 }, record.ZoneMapping.Single(z => z.Item1 == interfaceName + "_side2").Item2);
        }

        [Fact]
        public void Solve_CouplesTheInterfaceWallsAndGivesThemTheInterfaceModel()
        {
            var interfaceName = ZoneUtils.ToFluentName(_solve.Model.Interface);
            // The sliding-interface block must close the settings file, with the interface entry
            // on the line after its opening.
            var lastLines = _solve.Settings.TrimEnd().Split('\n').TakeLast(3).ToList();
            Assert.Equal("(sliding-interface", lastLines[0].Trim());
            Assert.Contains($"(interface \"{interfaceName}\"", lastLines[1]);
            Assert.Contains("(coupled-walls . #t)", lastLines[1]);

            // Thickness "0.0005", heat generation rate "50" and the interface model's material
            // name, read from each coupled wall zone.
            Assert.Equal(("0.0005", "50", _solve.Model.InterfaceModel.ToFluentMaterialName()), WallValues(_solve.Case, interfaceName + "-wall-1"));
            Assert.Equal(("0.0005", "50", _solve.Model.InterfaceModel.ToFluentMaterialName()), WallValues(_solve.Case, interfaceName + "-wall-2"));
        }

        /// <summary>
        /// The thickness, heat generation rate and material of a wall zone in a case.
        /// </summary>
        internal static (string, string, string) WallValues(string caseText, string zoneName)
        {
            // Substring throws if the zone header is missing; each regex takes the first match at
            // or after the header.
            var section = caseText.Substring(caseText.IndexOf($" wall {zoneName} ", StringComparison.Ordinal));
            return (Regex.Match(section, "\\(d \\. ([^)]+)\\)").Groups[1].Value,
                Regex.Match(section, "\\(q-dot \\(constant \\. ([^)]+)\\)").Groups[1].Value,
                Regex.Match(section, "\\(material \\. ([^)]+)\\)").Groups[1].Value);
        }
    }

    public sealed class SolveVariantTests : IDisposable
    {
        private readonly TestHost _host = new TestHost();

        public void Dispose() => _host.Dispose();

        [Fact]
        public void Solve_WithTwoInterfaceModels_GivesEachInterfaceItsOwnValues()
        {
            var model = _host.NewModel();
            // Adds faces 105 and 203 so the second interface has faces of its own.
            model.Geometry.AddFace(105, 0.1, 1);
            model.Geometry.AddFace(203, 0.1, 2);
            var second = model.Add(model.FluidRegion, new RegionInterface { Location = Faces(105), Location2 = Faces(203), PhysicsRegion2 = model.SolidRegion.ObjectId });
            // 1 mm must appear in the case as "0.001" and 80 W/m^2 as "80", unlike the first
            // model's "0.0005" and "50".
            var secondModel = new ThermalInterfaceModel
            {
                ObjectId = Guid.NewGuid(), RegionInterface = second.ObjectId, Thickness = Q(1, "mm"), Conductance = Q(1000, "W/(m^2 K)"), HeatGenerationRate = Q(80, "W/m^2")
            };
            model.Simulation.AddAuxiliaryDefinition(secondModel);

            _host.Solve(model, "solve");

            var caseText = File.ReadAllText(_host.File("solve", "project.cas.h5"));
            var first = ZoneUtils.ToFluentName(model.Interface);
            Assert.Equal(("0.0005", "50", model.InterfaceModel.ToFluentMaterialName()), SolveTests.WallValues(caseText, first + "-wall-1"));
            Assert.Equal(("0.001", "80", secondModel.ToFluentMaterialName()), SolveTests.WallValues(caseText, ZoneUtils.ToFluentName(second) + "-wall-2"));
        }

        [Fact]
        public void Solve_UnderACommaDecimalCulture_WritesTheInterfaceModelWithADecimalPoint()
        {
            var model = _host.NewModel();
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma; the finally block restores the culture so later
            // tests on this thread are not affected.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                _host.Solve(model, "solve");
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            var caseText = File.ReadAllText(_host.File("solve", "project.cas.h5"));
            Assert.Equal(("0.0005", "50", model.InterfaceModel.ToFluentMaterialName()), SolveTests.WallValues(caseText, ZoneUtils.ToFluentName(model.Interface) + "-wall-1"));
        }

        [Fact]
        public void SaveThenSolve_ConvertAnAngularSpeedInDegreesOnce()
        {
            var model = _host.NewModel();
            // 360 deg/s is one turn per second, 2π rad/s, printed as 6.283185307179586.
            model.Walls.WallMotion = new Wall.WallMotionType.Rotating { AngularSpeed = Q(360, "deg/s") };

            // Saving first and then solving the same model checks that the second run does not
            // scale the value again.
            Save(model, "save", Path.Combine(_host.Root, "input.zip"));
            _host.Solve(model, "solve");

            foreach (var run in new[] { "save", "solve" })
            {
                Assert.Contains("(angular-speed . 6.283185307179586)", File.ReadAllText(_host.File(run, "settings.set")));
            }
        }

        [Fact]
        public void Save_ZipsTheExportedCaseToTheOperationsPath()
        {
            var zipPath = Path.Combine(_host.Root, "input.zip");

            Save(_host.NewModel(), "save", zipPath);

            // The zip must contain exported.cas.h5 with the fluid zone's declaration line.
            using var zip = ZipFile.OpenRead(zipPath);
            using var reader = new StreamReader(zip.Entries.Single(e => e.Name == "exported.cas.h5").Open());
            Assert.Contains("(39 (1 fluid fluid-thermal-1 1)(", reader.ReadToEnd());
        }

        [Fact]
        public void SolveWithCpuSolver_HandsEntitiesZonesCriterionAndIterationLimitToTheService()
        {
            var model = _host.NewModel();
            // This flag sends the solve to the CPU solver service, which is given
            // cpu-solver-input.scm instead of a Fluent run.
            model.Setting<SolutionControls>().UseCromwellSolver = true;

            _host.Solve(model, "cpu");

            var input = File.ReadAllText(_host.File("cpu", "cpu-solver-input.scm"));
            Assert.Contains($"(entity \"{model.Inlet.ToFluentName()}\" inlet", input);
            Assert.Contains("(zone 2 \"thermal-2\" solid)", input);
            // This test changes neither convergence nor iterations, so both values come from the
            // example model's settings.
            Assert.Contains("(convergence-criterion . 0.001)", input);
            Assert.Contains("(max-iterations . 100)", input);
            // The solver input and the mesh must be written to the same directory.
            Assert.Equal(Path.GetDirectoryName(_host.File("cpu", "cpu-solver-input.scm")), Path.GetDirectoryName(_host.File("cpu", "meshoutput.msh")));
        }

        [Fact]
        public void Solve_WithoutMaterials_FailsWithNoMaterials()
        {
            // Builds a simulation with the default settings and one fluid region but no material
            // assignment at all.
            var simulation = new SimulationView(Guid.NewGuid());
            _host.DefaultSettings().ForEach(simulation.SetSetting);
            simulation.AddPhysicsRegion(new FluidPhysicsRegion { ObjectId = Guid.NewGuid(), PhysicsType = FluidPhysicsTypes.Fluid, Location = Bodies(1) });
            var geometry = new GeometryModel();
            geometry.AddBody(1);
            var context = new SolveContext
            {
                Simulation = simulation, Geometry = geometry, Mesh = new MeshModel(geometry, 10), OutputDirectory = _host.Root, Logger = NullLogger.Instance
            };

            // GetAwaiter().GetResult() rethrows the operation's exception as is, not wrapped in
            // AggregateException, so Assert.Throws sees its real type.
            var error = Assert.Throws<InvalidOperationException>(() => _host.Services.GetRequiredService<SolveOperationHandler>()
                .Execute(new SolveOperation(), context).StartOperation(new OperationRuntime()).GetAwaiter().GetResult());
            Assert.Contains("no materials", error.Message);
        }

        private void Save(ExampleModel model, string name, string zipPath)
        {
            // Runs the save handler to completion, with the zip path taken from the operation and
            // the output directory from the named run.
            _host.Services.GetRequiredService<SaveSolverInputFileOperationHandler>()
                .Execute(new SaveSolveInputFileOperation { Path = zipPath }, _host.Context(model, name))
                .StartOperation(new OperationRuntime()).GetAwaiter().GetResult();
        }
    }
}
