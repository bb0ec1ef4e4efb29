/*
 * Checks what module registration puts into a test host's services: mappers, converter, operator
 * factory, solver service, handlers, the three solve rules and the instance managers the module
 * requires. Other tests bind FluentOptions from configuration and check how the solver path is
 * built from either a solver directory or an install root, and that a missing root throws. A
 * separate test scans this test assembly with a fresh MapperRepo to show that an abstract mapper
 * is skipped in favour of its concrete subclass. The last test fixes the count, order and key
 * values of the default settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melmedex.Artemis.Common.Fluent.SolveData.Instances;
using Melmedex.Artemis.Common.FluentInstance.Instance;
using Melmedex.Artemis.Module.Contracts.Providers;
using Melmedex.Artemis.Proxy.Fluent.Cromwell.Service.Interface;
using Melmedex.Artemis.Proxy.Fluent.DtoMapping;
using Melmedex.Artemis.Proxy.Fluent.Handlers.Operations;
using Melmedex.Artemis.Proxy.Fluent.Operator;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Artemis.Simulation.Contracts.Data.Settings;
using Melmedex.Artemis.Simulation.Contracts.Data.Settings.Fluid;
using Melmedex.Study.Fluent.Service.Datamodel;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Xunit;

namespace Melmedex.Artemis.Proxy.Fluent.Tests
{
    public class ModuleTests
    {
        [Fact]
        public void Register_AddsTheServicesHandlersAndRequiredInstanceManagers()
        {
            using var host = new TestHost();
            var services = host.Services;

            var mappers = services.GetRequiredService<MapperRepo>();
            Assert.IsType<FlowMapper>(mappers.Get(typeof(Flow)));
            Assert.IsType<MaterialMapper>(mappers.Get(typeof(MaterialAssignment)));
            Assert.IsType<Acmo2Fluent>(services.GetRequiredService<IAcmo2Fluent>());
            Assert.NotNull(services.GetRequiredService<FluentOperatorFactory>());
            Assert.NotNull(services.GetRequiredService<ICromwellService>());
            Assert.NotNull(services.GetRequiredService<SaveSolverInputFileOperationHandler>());
            // Names are sorted before comparing, so registration order does not matter, but
            // exactly these three rules must be present.
            Assert.Equal(
                new[] { "BoundaryConditionFacesShouldNotOverlap", "BuoyancyNeedsThermalExpansionCoefficient", "CompressibilityNeedsThermalPhysicsAndGasAssignment" },
                services.GetRequiredService<SolveOperationHandler>().Rules.Select(r => r.GetType().Name).OrderBy(n => n));
            // This is a sequence comparison, so the order of the required managers is checked as
            // well.
            Assert.Equal(
                new[] { typeof(IFluentInstanceManager), typeof(IFluentSolveDataInstanceManager) },
                services.GetRequiredService<ConfigContainer>().Module.RequiredInstanceManagers);
        }

        [Fact]
        public void RegisterAssembly_SkipsAnAbstractMapperAndRegistersTheConcreteOneBelowIt()
        {
            var mappers = new MapperRepo();

            // The scan finds both nested mapper classes below; only the concrete one may end up
            // registered for Wall.
            mappers.Register(typeof(ModuleTests).Assembly);

            Assert.IsType<ConcreteWallMapper>(mappers.Get(typeof(Wall)));
        }

        /// <summary>
        /// Abstract so that the scan meets a BaseMapper&lt;Wall&gt; it cannot create and must skip.
        /// </summary>
        public abstract class AbstractWallMapper : BaseMapper<Wall>
        {
        }

        public class ConcreteWallMapper : AbstractWallMapper
        {
            public override EntityDto Map(Wall input, SolveContext context) => new EntityDto("wall");
        }

        /// <summary>
        /// Either FluentDir plus the relative path gives /opt/solver/bin/fluent, or ANSYSINSTALL
        /// plus "fluent" plus the relative path gives /install/fluent/bin/fluent.
        /// </summary>
        [Theory]
        [InlineData("Fluids:Solvers:Fluent:FluentDir", "/opt/solver", "/opt/solver/bin/fluent")]
        [InlineData("ANSYSINSTALL", "/install", "/install/fluent/bin/fluent")]
        public void Options_ResolveTheSolverPathFromTheSectionOrTheInstallRoot(string key, string value, string solverPath)
        {
            using var host = new TestHost(new Dictionary<string, string>
            {
                [key] = value,
                ["Fluids:Solvers:Fluent:LinuxRelativePath"] = "bin/fluent",
                ["Fluids:Solvers:Fluent:GrpcConnectionVersion"] = "2"
            });

            var options = host.Services.GetRequiredService<IOptions<FluentOptions>>().Value;

            // Separators are normalised so the expected paths hold on Windows as well.
            Assert.Equal(solverPath, options.SolverPath.Replace(Path.DirectorySeparatorChar, '/'));
            Assert.Equal("2", options.GrpcConnectionVersion);
        }

        [Fact]
        public void Options_WithNeitherDirectoryNorInstallRoot_Throw()
        {
            // Sets neither FluentDir nor ANSYSINSTALL, so no solver path can be built.
            using var host = new TestHost(new Dictionary<string, string> { ["Fluids:Solvers:Fluent:LinuxRelativePath"] = "bin/fluent" });

            // The exception comes from reading Value, because IOptions builds the options object
            // on first access.
            Assert.Throws<ArgumentException>(() => host.Services.GetRequiredService<IOptions<FluentOptions>>().Value);
        }

        [Fact]
        public void DefaultSettings_AreTheEightSettingsOfASteadyFluidSimulation()
        {
            using var host = new TestHost();

            var settings = host.DefaultSettings();

            // The order of the eight settings is checked, not only their set.
            Assert.Equal(new[]
            {
                typeof(FluidSolverSettings), typeof(GravitySettings), typeof(SolutionControls), typeof(TurbulenceSettings),
                typeof(GlobalModelingOptions), typeof(AimGlobalFidelitySettingDto), typeof(CompressibilitySettings), typeof(ReferenceValueSettings)
            }, settings.Select(s => s.GetType()));
            Assert.Equal(MidsideNodeSettings.Kept, settings.OfType<GlobalModelingOptions>().Single().MidsideNodes);
            Assert.IsType<AimGlobalFidelitySettingDto.SizeFunction.ProgramControlled>(settings.OfType<AimGlobalFidelitySettingDto>().Single().SizeFunctionMethod);
        }
    }
}
