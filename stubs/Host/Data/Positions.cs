// Stand-in for the host platform's positions and vectors: points and vectors whose components
// are expressions with units.
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric;

namespace Melmedex.Artemis.Simulation.Contracts.Data.Core.Position.Points
{
    public abstract class Point
    {
    }

    public class CartesianPoint : Point
    {
        public Expression X { get; set; }

        public Expression Y { get; set; }

        public Expression Z { get; set; }
    }
}

namespace Melmedex.Artemis.Simulation.Contracts.Data.Core.Position.Vectors
{
    public class CartesianVector
    {
        public Expression X { get; set; }

        public Expression Y { get; set; }

        public Expression Z { get; set; }
    }
}
