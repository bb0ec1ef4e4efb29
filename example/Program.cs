/*
 * Runs the module end to end on one ExampleModel. It prepares an output folder, starts the host's
 * services from an in-memory configuration, takes default steady-fluid settings from the module's
 * initialization handler and builds the model from them. It then tunes the solution controls, runs
 * the solve handler's rules, solves, saves the solver input as a zip, and solves again with
 * UseCromwellSolver set. Each job blocks until done and writes to its own folder under root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Melmedex.Artemis.Common.Fluent.SolveData.Instances;
using Melmedex.Artemis.Data.Contracts.State.Operations;
using Melmedex.Artemis.Module.Contracts.Handlers.Operations;
using Melmedex.Artemis.Proxy.Fluent;
using Melmedex.Artemis.Proxy.Fluent.Example;
using Melmedex.Artemis.Proxy.Fluent.Handlers.Operations;
using Melmedex.Artemis.Proxy.Module.Contracts.Handlers.Initialization;
using Melmedex.Artemis.Rules.Contracts;
using Melmedex.Artemis.Simulation.Contracts.Data.Operations;
using Melmedex.Artemis.Simulation.Contracts.Data.Settings.Fluid;
using Melmedex.Artemis.Simulation.Contracts.Data.Simulation;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

// The host's part: configuration, services, the module's registration, one model, then the
// module's jobs on it. The optional argument is the folder the runs write to: it must be new or
// empty, as only the default folder is the example's own to clear.
var root = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "fluent-example"));
// A folder given on the command line is never deleted. If it exists and holds any entry, the
// program exits with code 1 before any service starts.
if (args.Length > 0 && Directory.Exists(root) && Directory.EnumerateFileSystemEntries(root).Any())
{
    Console.Error.WriteLine($"The output folder {root} is not empty; give a new or empty folder.");
    Environment.Exit(1);
}
// Only the default temp folder is wiped, recursively, so every default run starts from an empty
// tree.
if (args.Length == 0 && Directory.Exists(root))
{
    Directory.Delete(root, true);
}
Directory.CreateDirectory(root);

var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
{
    ["Fluids:Solvers:Fluent:FluentDir"] = "/opt/solver/fluent",
    ["Fluids:Solvers:Fluent:LinuxRelativePath"] = "bin/fluent",
    ["Fluids:Solvers:Fluent:Win64RelativePath"] = "ntbin/win64/fluent.exe",
    ["Fluids:Solvers:Fluent:GrpcConnectionVersion"] = "1"
}).Build();

// The using var disposes the service provider when the top-level statements end. Log messages
// below Warning are dropped.
using var services = ExampleHost.Start(configuration, b => b.AddSimpleConsole().SetMinimumLevel(LogLevel.Warning));
var logger = services.GetRequiredService<ILoggerFactory>().CreateLogger("Example");
Console.WriteLine($"Solver path: {services.GetRequiredService<IOptions<FluentOptions>>().Value.SolverPath}");

// Default settings of a steady fluid simulation, from the module's initialization handler.
var settings = services.GetServices<ISettingInitializationHandler>()
    .Single(h => h.OptionsType == typeof(FluidSimulationOptions.Static))
    .GenerateDefaultSettings(new FluidSimulationOptions.Static())
    .ToList();
Console.WriteLine($"Default settings: {string.Join(", ", settings.Select(s => s.GetType().Name))}");

var model = new ExampleModel(settings);
// These edits come after the model is built and change the objects that Setting<T> returns:
// Engineering convergence with 1e-3, and 5 iterations.
var controls = model.Setting<SolutionControls>();
controls.ConvergenceOption = new SolutionControls.ConvergenceType.Engineering { ConvergenceControl = 1e-3 };
controls.IterationControl = 5;
model.Setting<TurbulenceSettings>().Specification = TurbulenceSettings.Model.KEpsilonTurbulence;

// The host runs the solve handler's rules before it executes.
var solveHandler = services.GetRequiredService<SolveOperationHandler>();
var ruleContext = new SimulationRuleContext { SimulationView = model.Simulation, GeometryView = model.Geometry };
// Rule results are only printed; the solve below runs whatever they report.
foreach (var rule in solveHandler.Rules)
{
    Console.WriteLine($"Rule {rule.GetType().Name}: {rule.Run(ruleContext)}");
}

var solveDirectory = Path.Combine(root, "solve");
var runtime = new OperationRuntime();
// GetAwaiter().GetResult() blocks until the operation ends. The runtime collects published
// progress, and Last throws if nothing was published.
var output = solveHandler.Execute(new SolveOperation(), model.CreateContext(solveDirectory, logger)).StartOperation(runtime).GetAwaiter().GetResult();
Console.WriteLine($"Solve of {output.SimulationSnapshotId}: {runtime.Progress.Count} iterations published, last {runtime.Progress.Last()}");
PrintFiles(solveDirectory);
// The cast to the concrete manager is what exposes Records. It throws if the registered
// IFluentSolveDataInstanceManager is another type.
foreach (var record in ((FluentSolveDataInstanceManager)services.GetRequiredService<IFluentSolveDataInstanceManager>()).Records)
{
    Console.WriteLine($"Zone mapping registered for {record.OutputDirectory}:");
    foreach (var (zone, ids) in record.ZoneMapping)
    {
        Console.WriteLine($"  {zone}: {string.Join(" ", ids)}");
    }
}

var zipPath = Path.Combine(root, "solver-input.zip");
var saveHandler = services.GetRequiredService<SaveSolverInputFileOperationHandler>();
// The context's output folder is "save", apart from zipPath, which sits directly in root.
saveHandler.Execute(new SaveSolveInputFileOperation { Path = zipPath }, model.CreateContext(Path.Combine(root, "save"), logger)).StartOperation(new OperationRuntime()).GetAwaiter().GetResult();
using (var zip = ZipFile.OpenRead(zipPath))
{
    Console.WriteLine($"Saved {zipPath}: {string.Join(", ", zip.Entries.Select(e => $"{e.FullName} ({e.Length} bytes)"))}");
}

// The same controls object is changed, so this second solve differs from the first only by this
// flag and its output folder.
controls.UseCromwellSolver = true;
var cpuDirectory = Path.Combine(root, "cpu-solve");
solveHandler.Execute(new SolveOperation(), model.CreateContext(cpuDirectory, logger)).StartOperation(new OperationRuntime()).GetAwaiter().GetResult();
Console.WriteLine("Solve with the CPU solver service:");
PrintFiles(cpuDirectory);

static void PrintFiles(string directory)
{
    // Lists every file below directory, sorted by full path, with paths shown relative to
    // directory. A missing directory throws.
    foreach (var file in Directory.GetFiles(directory, "*", SearchOption.AllDirectories).OrderBy(f => f))
    {
        Console.WriteLine($"  wrote {Path.GetRelativePath(directory, file)} ({new FileInfo(file).Length} bytes)");
    }
}
