/*
 * Handles the save-solver-input-files operation for fluid simulations by returning an operation
 * object that does the work when started. On start it borrows a Fluent instance for the context's
 * output directory and process count. It then creates an operator for that instance to save the
 * context. Next it zips the instance's output directory to the operation's path and reports the
 * simulation id as the snapshot id. The borrowed instance is disposed when the method leaves the
 * using block, whether it returns or throws.
 */
using System;
using System.IO.Compression;
using System.Threading.Tasks;
using Melmedex.Artemis.Common.FluentInstance.Instance;
using Melmedex.Artemis.Data.Contracts.State.Operations;
using Melmedex.Artemis.Data.Contracts.State.Operations.Outputs;
using Melmedex.Artemis.Module.Contracts.Attributes.OperationScope;
using Melmedex.Artemis.Module.Contracts.Handlers.Operations;
using Melmedex.Artemis.Module.Contracts.Instances;
using Melmedex.Artemis.Proxy.Contracts.Handlers.Operations.PhysicsOperationHandlers;
using Melmedex.Artemis.Proxy.Fluent.Operator;
using Melmedex.Artemis.Proxy.Fluent.Utils;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Simulation;

namespace Melmedex.Artemis.Proxy.Fluent.Handlers.Operations
{
    [RequirePhysics(typeof(FluidSimulationOptions))]
    public class SaveSolverInputFileOperationHandler : SaveSolverInputFiles
    {
        private readonly IFluentInstanceManager _fluentInstanceManager;
        private readonly FluentOperatorFactory _fluentOperatorFactory;

        public SaveSolverInputFileOperationHandler(IFluentInstanceManager instanceManager, FluentOperatorFactory fluentOperatorFactory)
        {
            _fluentInstanceManager = instanceManager;
            _fluentOperatorFactory = fluentOperatorFactory;
        }

        /// <summary>
        /// Execute only builds the operation; nothing is saved until StartOperation is called on
        /// the returned object.
        /// </summary>
        public override Contracts.Handlers.Operations.ArtemisPhysicsOperations.SaveSolverInputFiles Execute(SaveSolveInputFileOperation operation, SolveContext context)
        {
            return new FluentSaveSolverFilesOperation(operation, context, _fluentInstanceManager, _fluentOperatorFactory);
        }

        public class FluentSaveSolverFilesOperation : Contracts.Handlers.Operations.ArtemisPhysicsOperations.SaveSolverInputFiles
        {
            private readonly IFluentInstanceManager _fluentInstanceManager;
            private readonly FluentOperatorFactory _fluentOperatorFactory;

            public FluentSaveSolverFilesOperation(SaveSolveInputFileOperation operation, SolveContext context, IFluentInstanceManager fluentInstanceManager, FluentOperatorFactory fluentOperatorFactory)
                : base(operation, context)
            {
                _fluentInstanceManager = fluentInstanceManager;
                _fluentOperatorFactory = fluentOperatorFactory;
            }
            /// <summary>
            /// Does all its work synchronously and hands back an already completed task. A failure
            /// while saving comes back as a faulted task rather than being thrown.
            /// </summary>
            public override Task<SaveSolverInputFileOperationOutput> StartOperation(IOperationRuntime runtime)
            {
                using (var borrowedInstance = _fluentInstanceManager.CreateInstance(Context.OutputDirectory, Context.GetNumberOfProcesses()))
                {
                    try
                    {
                        _fluentOperatorFactory.Create(borrowedInstance.Instance).Save(Context);
                    }
                    catch (Exception ex)
                    {
                        // Only the save step is inside the try. An exception from the zip step
                        // below propagates out of StartOperation as a throw instead of a faulted
                        // task.
                        return Task.FromException<SaveSolverInputFileOperationOutput>(ex);
                    }

                    // Runs inside the using block, while the instance is still borrowed.
                    // ZipFile.CreateFromDirectory throws if a file already exists at
                    // Operation.Path.
                    ZipFile.CreateFromDirectory(borrowedInstance.Instance.GetOutputDirectory(), Operation.Path);
                    
                    return Task.FromResult(new SaveSolverInputFileOperationOutput
                    {
                        SimulationSnapshotId = Context.Simulation.SimulationId
                    });
                }
            }
        }
    }
}
