// Stand-in for the host platform's simulation kinds and operations: the fluid simulation options
// that handlers are tied to, and the solve operation.
namespace Melmedex.Artemis.Simulation.Contracts.Data.Simulation
{
    public abstract class FluidSimulationOptions
    {
        /// <summary>
        /// A steady fluid simulation.
        /// </summary>
        public class Static : FluidSimulationOptions
        {
        }
    }
}

namespace Melmedex.Artemis.Simulation.Contracts.Data.Operations
{
    public class SolveOperation
    {
    }
}
