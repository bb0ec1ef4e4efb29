/*
 * Converts unit-tagged numeric expressions into plain doubles by working out a power-of-ten
 * exponent for the unit and applying the temperature, length and angle rules to it.
 * ToSingleValueOrTable reuses ToSI for a single value and for each key and value of a dictionary
 * table, so both follow the same conversion.
 */
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric.Tables;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric.Values;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Units;
using Melmedex.Artemis.Simulation.Contracts.Data.Enums;
using Melmedex.Artemis.Simulation.Contracts.Data.Util;
using System;
using System.Linq;

namespace Melmedex.Artemis.Proxy.Fluent.Utils
{
    internal static class ExpressionExtensions
    {
        private const double DegreeToRadians = 0.017453292519943295;

        /// <summary>
        /// Returns a one-element array for a single value, or the table flattened in entry order as
        /// key, value, key, value; for example, entries 1→2 and 3→4 give four numbers, each
        /// converted with ToSI. Any other expression type throws.
        /// </summary>
        public static double[] ToSingleValueOrTable(this Expression expr)
        {
            double[] result;
            switch (expr)
            {
                case ValueAndUnit v:
                    result = new[] { v.ToSI() };
                    break;
                case DictionaryTable dict:
                    result = dict.Entries.SelectMany(e => new[]
                    {
                        new ValueAndUnit { Value = e.Key, Unit = dict.KeyUnit }.ToSI(),
                        new ValueAndUnit { Value = e.Value, Unit = dict.ValueUnit }.ToSI()
                    }).ToArray();
                    break;
                default:
                    throw new NotImplementedException();
            }
            return result;
        }


        public static double ToSI(this Expression expr)
        {
            if (expr is ValueAndUnit valueAndUnit)
            {
                // With no unit, the number is returned as it is and no scaling applies.
                if (valueAndUnit.Unit == null)
                {
                    return valueAndUnit.Value;
                }

                UnitConversionUtil.DecomposeUnit(valueAndUnit.Unit, out var siCompoundUnit, out var exponent);

                // A lone temperature unit with power 1 (within 0.01) goes through the
                // absolute-temperature conversion and skips the exponent scaling below.
                if (siCompoundUnit.Units.Count() == 1 && siCompoundUnit.Units.Single().Type == SIUnitType.Temperature && Math.Abs(siCompoundUnit.Units.Single().Power - 1.0) < 0.01)
                {
                    return UnitConversionUtil.ConvertTemperature(valueAndUnit, new SIUnit { Type = SIUnitType.AbsoluteTemperature }).Value;
                }

                var lengthUnit = siCompoundUnit.Units.SingleOrDefault(siUnit => siUnit.Type == SIUnitType.Length);
                if (lengthUnit != null)
                {
                    // Each power of length moves the exponent down by three; for example, length
                    // power 1 with exponent 0 ends up multiplied by 10^-3.
                    exponent -= 3.0 * lengthUnit.Power;
                }

                var value = valueAndUnit.Value;
                var angleUnit = siCompoundUnit.Units.SingleOrDefault(siUnit => siUnit.Type == SIUnitType.Angle);
                if (angleUnit != null)
                {
                    // The caller's object is left as it is, so converting it again gives the same
                    // value.
                    value *= Math.Pow(DegreeToRadians, angleUnit.Power);
                }

                // Example: a value of 5 with exponent -3 and no angle unit returns 0.005.
                return value * Math.Pow(10.0, exponent);
            }

            throw new NotImplementedException();
        }
    }
}
