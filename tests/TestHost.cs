/*
 * Starts the example host on in-memory solver configuration and gives each instance its own
 * temporary folder, from which the zone tests make models, solve contexts, blocking solves and
 * lookups of written files. The folder and the service provider belong to the instance, and
 * Dispose releases both, so tests sharing a machine never see each other's output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Melmedex.Artemis.Contracts.Data.Settings;
using Melmedex.Artemis.Module.Contracts.Handlers.Operations;
using Melmedex.Artemis.Proxy.Fluent.Example;
using Melmedex.Artemis.Proxy.Fluent.Handlers.Operations;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Proxy.Module.Contracts.Handlers.Initialization;
using Melmedex.Artemis.Simulation.Contracts.Data.Operations;
using Melmedex.Artemis.Simulation.Contracts.Data.Simulation;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Melmedex.Artemis.Proxy.Fluent.Tests
{
    /// <summary>
    /// The host as the example starts it, with a fresh folder and the example's model made on the
    /// module's default settings.
    /// </summary>
    public sealed class TestHost : IDisposable
    {
        /// <summary>
        /// Without an argument, three Fluent solver keys are supplied; passing any dictionary
        /// replaces all three rather than merging with them, and the second argument to Start is an
        /// action that does nothing.
        /// </summary>
        public TestHost(Dictionary<string, string> configuration = null)
        {
            // Root is set by its property initializer before this body runs, so the folder exists
            // before any context or solve points into it.
            Directory.CreateDirectory(Root);
            Services = ExampleHost.Start(
                new ConfigurationBuilder().AddInMemoryCollection(configuration ?? new Dictionary<string, string>
                {
                    ["Fluids:Solvers:Fluent:FluentDir"] = "/opt/solver",
                    ["Fluids:Solvers:Fluent:LinuxRelativePath"] = "bin/fluent",
                    ["Fluids:Solvers:Fluent:Win64RelativePath"] = "bin/fluent.exe"
                }).Build(),
                _ => { });
        }

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so every host gets a distinct folder
        /// under the temp path's "fluent-tests".
        /// </summary>
        public string Root { get; } = Path.Combine(Path.GetTempPath(), "fluent-tests", Guid.NewGuid().ToString("N"));
        public ServiceProvider Services { get; }

        /// <summary>
        /// Single throws unless exactly one registered handler takes FluidSimulationOptions.Static;
        /// the settings are generated anew on each call, so every model starts from its own list.
        /// </summary>
        public List<ArtemisSettingDto> DefaultSettings() => Services.GetServices<ISettingInitializationHandler>()
            .Single(h => h.OptionsType == typeof(FluidSimulationOptions.Static))
            .GenerateDefaultSettings(new FluidSimulationOptions.Static())
            .ToList();

        public ExampleModel NewModel() => new ExampleModel(DefaultSettings());

        /// <summary>
        /// The context's folder is Root joined with name, so two calls with the same name share one
        /// folder.
        /// </summary>
        public SolveContext Context(ExampleModel model, string name) => model.CreateContext(Path.Combine(Root, name), NullLogger.Instance);

        /// <summary>
        /// Runs a solve through the registered handler and gives the runtime it published to.
        /// </summary>
        public OperationRuntime Solve(ExampleModel model, string name)
        {
            // The runtime is made here and handed to StartOperation, and the synchronous wait
            // means the caller reads it only after the solve has finished publishing.
            var runtime = new OperationRuntime();
            Services.GetRequiredService<SolveOperationHandler>().Execute(new SolveOperation(), Context(model, name))
                .StartOperation(runtime).GetAwaiter().GetResult();
            return runtime;
        }

        /// <summary>
        /// The one file of that name that a run under the folder wrote.
        /// </summary>
        public string File(string name, string fileName) => Directory.GetFiles(Path.Combine(Root, name), fileName, SearchOption.AllDirectories).Single();

        public void Dispose()
        {
            // The provider is disposed before the folder is deleted recursively with everything
            // the runs wrote.
            Services.Dispose();
            Directory.Delete(Root, true);
        }
    }
}
