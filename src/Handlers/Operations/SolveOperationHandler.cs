/*
 * Handles the solve operation for fluid simulations. Execute wraps the operation, context and
 * injected services into a FluentSolveOperation, whose StartOperation performs the solve. That
 * method borrows a Fluent instance sized by the context's process count, creates an operator for
 * it, and then takes one of two paths. If the context asks for the Cromwell solver, it writes the
 * mesh into the instance's output directory and sends the entity and zone data, convergence
 * criteria and iteration limit to the Cromwell CPU solve. Otherwise the operator solves through
 * Fluent. Any exception becomes a faulted task, and success reports the simulation id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Melmedex.Artemis.Common.Fluent.SolveData.Instances;
using Melmedex.Artemis.Common.FluentInstance.Instance;
using Melmedex.Artemis.Data.Contracts.State.Operations.Outputs;
using Melmedex.Artemis.Module.Contracts.Attributes.OperationScope;
using Melmedex.Artemis.Module.Contracts.Handlers.Operations;
using Melmedex.Artemis.Module.Contracts.Instances;
using Melmedex.Artemis.Proxy.Contracts.Handlers.Operations.PhysicsOperationHandlers;
using Melmedex.Artemis.Proxy.Fluent.Cromwell.Service.Interface;
using Melmedex.Artemis.Proxy.Fluent.Operator;
using Melmedex.Artemis.Proxy.Fluent.Utils;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Rules.Contracts;
using Melmedex.Artemis.Simulation.Contracts.Data.Operations;
using Melmedex.Artemis.Simulation.Contracts.Data.Simulation;
using Microsoft.Extensions.Logging;

namespace Melmedex.Artemis.Proxy.Fluent.Handlers.Operations
{
    [RequirePhysics(typeof(FluidSimulationOptions))]
    public class SolveOperationHandler : Solve
    {
        private readonly IFluentInstanceManager _fluentInstanceManager;
        private readonly ICromwellService _cromwellService;
        private readonly IFluentSolveDataInstanceManager _fluentSolveDataInstanceManager;
        private readonly FluentOperatorFactory _fluentOperatorFactory;

        /// <summary>
        /// The validator rules go to the base Solve handler. This class only stores the services it
        /// passes on to each operation it builds.
        /// </summary>
        public SolveOperationHandler(
            IFluentInstanceManager instanceManager,
            ICromwellService cromwellService,
            IFluentSolveDataInstanceManager fluentSolveDataInstanceManager,
            FluentOperatorFactory fluentOperatorFactory,
            IEnumerable<IValidatorRule<SimulationRuleContext>> rules)
            : base(rules)
        {
            _fluentInstanceManager = instanceManager;
            _cromwellService = cromwellService;
            _fluentSolveDataInstanceManager = fluentSolveDataInstanceManager;
            _fluentOperatorFactory = fluentOperatorFactory;
        }

        /// <summary>
        /// Each call builds a new operation object that shares the handler's injected services.
        /// </summary>
        public override Contracts.Handlers.Operations.ArtemisPhysicsOperations.Solve Execute(SolveOperation operation, SolveContext context)
        {
            return new FluentSolveOperation(operation, context, _fluentInstanceManager, _cromwellService, _fluentSolveDataInstanceManager, _fluentOperatorFactory);
        }

        public class FluentSolveOperation : Contracts.Handlers.Operations.ArtemisPhysicsOperations.Solve
        {
            private readonly IFluentInstanceManager _instanceManager;
            private readonly ICromwellService _cromwellService;
            private readonly IFluentSolveDataInstanceManager _fluentSolveDataInstanceManager;
            private readonly FluentOperatorFactory _fluentOperatorFactory;

            public FluentSolveOperation(SolveOperation operation, SolveContext context, IFluentInstanceManager fluentInstanceManager, ICromwellService cromwellService, IFluentSolveDataInstanceManager fluentSolveDataInstanceManager, FluentOperatorFactory fluentOperatorFactory)
                : base(operation, context)
            {
                _instanceManager = fluentInstanceManager;
                _fluentSolveDataInstanceManager = fluentSolveDataInstanceManager;
                _cromwellService = cromwellService;
                _fluentOperatorFactory = fluentOperatorFactory;
            }

            /// <summary>
            /// The solve runs synchronously before the task is returned, so the returned task is
            /// already complete or faulted.
            /// </summary>
            public override Task<SolveOperationOutput> StartOperation(IOperationRuntime runtime)
            {
                // Leaving the using block disposes the borrowed instance on every path, including
                // the early return from the catch.
                using (BorrowedInstance<IFluentInstance> borrowedInstance = _instanceManager.CreateInstance(Context.OutputDirectory, Context.GetNumberOfProcesses()))
                {

                    try
                    {
                        // One operator is created per borrowed instance, and it serves whichever
                        // solve path is taken.
                        var fluentOperator = _fluentOperatorFactory.Create(borrowedInstance.Instance);
                        if (Context.UseCromwellSolver())
                        {
                            Context.Logger.LogInformation($"Cromwell Solve Started for simulation {Context.Simulation.SimulationId}");
                            string outputDir = borrowedInstance.Instance.GetOutputDirectory();
                            // The mesh is written as meshoutput.msh inside the instance's output
                            // directory. The path that WriteMesh returns, not the one passed in,
                            // is used to build the entity and zone DTOs.
                            string meshFileLocation = fluentOperator.WriteMesh(Context, Path.Combine(outputDir, "meshoutput.msh"));
                            // Cromwell is given the same output directory the mesh was written to,
                            // together with the context's convergence criteria and maximum
                            // iteration count.
                            _cromwellService.SolveCpu(fluentOperator.GetEntityAndZoneDtos(Context, meshFileLocation),
                                Context.GetNumericalConvergenceCriteria(), Context.GetMaxIterations(), outputDir);
                            Context.Logger.LogInformation($"Cromwell Solve Ended for simulation {Context.Simulation.SimulationId}");
                        }
                        else
                        {
                            Context.Logger.LogInformation($"Fluent Solve Started for simulation {Context.Simulation.SimulationId}");
                            // The solve-data instance manager and the operation runtime are passed
                            // through to the operator's Fluent solve.
                            fluentOperator.Solve(Context, _fluentSolveDataInstanceManager, runtime);
                            Context.Logger.LogInformation($"Fluent Solve Ended for simulation {Context.Simulation.SimulationId}");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Both solve paths and their logging sit inside the try, so any failure in
                        // them surfaces as a faulted task rather than a throw.
                        return Task.FromException<SolveOperationOutput>(ex);
                    }

                    // The output carries only the simulation id, reported as the snapshot id.
                    return Task.FromResult(new SolveOperationOutput()
                    {
                        SimulationSnapshotId = Context.Simulation.SimulationId
                    });
                }
            }
        }
    }
}
