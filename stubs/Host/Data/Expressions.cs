// Stand-in for the host platform's numeric expressions: a value with a unit, and a table of
// key/value pairs that share a key unit and a value unit.
using System.Collections.Generic;

namespace Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric
{
    public abstract class Expression
    {
    }
}

namespace Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric.Values
{
    public class ValueAndUnit : Expression
    {
        public double Value { get; set; }

        /// <summary>
        /// A unit string such as "m/s", "W/(m^2 K)" or "kg m^-3"; null means SI already.
        /// </summary>
        public string Unit { get; set; }
    }
}

namespace Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric.Tables
{
    public class DictionaryTable : Expression
    {
        public string KeyUnit { get; set; }

        public string ValueUnit { get; set; }

        public List<KeyValuePair<double, double>> Entries { get; set; } = new List<KeyValuePair<double, double>>();
    }
}
