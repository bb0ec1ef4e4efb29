// Stand-in for the host platform's module contracts: how a module registers with the host, the
// bases of its operation and setting-initialization handlers, the operations they run and their
// outputs, and the runtime that an operation reports progress to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Melmedex.Artemis.Contracts.Data.Settings;
using Melmedex.Artemis.Data.Contracts.State.Operations;
using Melmedex.Artemis.Data.Contracts.State.Operations.Outputs;
using Melmedex.Artemis.Module.Contracts.Handlers.Operations;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Proxy.Module.Contracts.Handlers.Initialization;
using Melmedex.Artemis.Rules.Contracts;
using Melmedex.Artemis.Simulation.Contracts.Data.Operations;
using Microsoft.Extensions.DependencyInjection;

namespace Melmedex.Artemis.Module.Contracts.Providers
{
    public interface IModuleProvider
    {
        string Identifier { get; }
        void Register(IConfigContainer container);
    }

    public interface IConfigContainer
    {
        IServiceCollection Services { get; }
        ModuleDeclaration Module { get; }
        void RegisterOperationHandlersInAssembly<T>(IModuleProvider provider);
    }

    /// <summary>
    /// What a module declares of itself: the instance managers that the host must provide.
    /// </summary>
    public class ModuleDeclaration
    {
        private readonly List<Type> _requiredInstanceManagers = new List<Type>();

        public IReadOnlyList<Type> RequiredInstanceManagers => _requiredInstanceManagers;

        public void RequireInstanceManager<T>()
        {
            _requiredInstanceManagers.Add(typeof(T));
        }
    }

    /// <summary>
    /// The host's container for one module: its services, its declaration and its handlers.
    /// </summary>
    public class ConfigContainer : IConfigContainer
    {
        private readonly List<Type> _handlerTypes = new List<Type>();

        public ConfigContainer(IServiceCollection services)
        {
            Services = services;
        }

        public IServiceCollection Services { get; }
        public ModuleDeclaration Module { get; } = new ModuleDeclaration();
        public IReadOnlyList<Type> HandlerTypes => _handlerTypes;

        /// <summary>
        /// Registers every concrete operation or setting-initialization handler of the assembly
        /// that holds T, as itself and as its handler kind.
        /// </summary>
        public void RegisterOperationHandlersInAssembly<T>(IModuleProvider provider)
        {
            var handlerKinds = new[] { typeof(IOperationHandler), typeof(ISettingInitializationHandler) };
            foreach (var type in typeof(T).Assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract))
            {
                foreach (var kind in handlerKinds.Where(k => k.IsAssignableFrom(type)))
                {
                    Services.AddTransient(type);
                    Services.AddTransient(kind, type);
                    _handlerTypes.Add(type);
                }
            }
        }
    }
}

namespace Melmedex.Artemis.Module.Contracts.Attributes.OperationScope
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RequirePhysicsAttribute : Attribute
    {
        public RequirePhysicsAttribute(Type physicsType)
        {
            PhysicsType = physicsType;
        }

        public Type PhysicsType { get; }
    }
}

namespace Melmedex.Artemis.Module.Contracts.Handlers.Operations
{
    public interface IOperationHandler
    {
    }

    public interface IOperationRuntime
    {
        void PublishProgress(int iteration, double progress);
    }

    /// <summary>
    /// The host's runtime of one operation: it keeps the progress published to it.
    /// </summary>
    public class OperationRuntime : IOperationRuntime
    {
        private readonly List<(int Iteration, double Progress)> _progress = new List<(int, double)>();

        public IReadOnlyList<(int Iteration, double Progress)> Progress
        {
            get { lock (_progress) { return _progress.ToList(); } }
        }

        public void PublishProgress(int iteration, double progress)
        {
            lock (_progress)
            {
                _progress.Add((iteration, progress));
            }
        }
    }
}

namespace Melmedex.Artemis.Data.Contracts.State.Operations
{
    public class SaveSolveInputFileOperation
    {
        public string Path { get; set; }
    }
}

namespace Melmedex.Artemis.Data.Contracts.State.Operations.Outputs
{
    public class SolveOperationOutput
    {
        public Guid SimulationSnapshotId { get; set; }
    }

    public class SaveSolverInputFileOperationOutput
    {
        public Guid SimulationSnapshotId { get; set; }
    }
}

namespace Melmedex.Artemis.Proxy.Contracts.Handlers.Operations
{
    /// <summary>
    /// The operations that physics handlers start: each runs on one solve context.
    /// </summary>
    public static class ArtemisPhysicsOperations
    {
        public abstract class Solve
        {
            protected Solve(SolveOperation operation, SolveContext context)
            {
                Operation = operation;
                Context = context;
            }

            public SolveOperation Operation { get; }
            public SolveContext Context { get; }
            public abstract Task<SolveOperationOutput> StartOperation(IOperationRuntime runtime);
        }

        public abstract class SaveSolverInputFiles
        {
            protected SaveSolverInputFiles(SaveSolveInputFileOperation operation, SolveContext context)
            {
                Operation = operation;
                Context = context;
            }

            public SaveSolveInputFileOperation Operation { get; }
            public SolveContext Context { get; }
            public abstract Task<SaveSolverInputFileOperationOutput> StartOperation(IOperationRuntime runtime);
        }
    }
}

namespace Melmedex.Artemis.Proxy.Contracts.Handlers.Operations.PhysicsOperationHandlers
{
    /// <summary>
    /// Base of a solve handler: it keeps the validation rules that the host runs before it
    /// executes.
    /// </summary>
    public abstract class Solve : IOperationHandler
    {
        protected Solve(IEnumerable<IValidatorRule<SimulationRuleContext>> rules)
        {
            Rules = rules.ToList();
        }

        public IReadOnlyList<IValidatorRule<SimulationRuleContext>> Rules { get; }

        public abstract ArtemisPhysicsOperations.Solve Execute(SolveOperation operation, SolveContext context);
    }

    public abstract class SaveSolverInputFiles : IOperationHandler
    {
        public abstract ArtemisPhysicsOperations.SaveSolverInputFiles Execute(SaveSolveInputFileOperation operation, SolveContext context);
    }
}

namespace Melmedex.Artemis.Proxy.Module.Contracts.Handlers.Initialization
{
    public interface ISettingInitializationHandler
    {
        Type OptionsType { get; }
        IEnumerable<ArtemisSettingDto> GenerateDefaultSettings(object options);
    }

    /// <summary>
    /// Base of a handler that gives the default settings of a new simulation with options T.
    /// </summary>
    public abstract class SettingInitializationHandler<T> : ISettingInitializationHandler
    {
        public Type OptionsType => typeof(T);

        public abstract IEnumerable<ArtemisSettingDto> GenerateDefaultSettings(T options);

        IEnumerable<ArtemisSettingDto> ISettingInitializationHandler.GenerateDefaultSettings(object options)
        {
            return GenerateDefaultSettings((T)options);
        }
    }
}
