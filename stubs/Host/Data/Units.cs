// Stand-in for the host platform's unit conversion: parses a unit string into base quantities
// with powers and a decimal exponent, and converts bare temperatures to kelvin.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric.Values;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Units;
using Melmedex.Artemis.Simulation.Contracts.Data.Enums;

namespace Melmedex.Artemis.Simulation.Contracts.Data.Core.Units
{
    public class SIUnit
    {
        public SIUnitType Type { get; set; }

        public double Power { get; set; }
    }

    public class SICompoundUnit
    {
        public List<SIUnit> Units { get; set; } = new List<SIUnit>();
    }
}

namespace Melmedex.Artemis.Simulation.Contracts.Data.Util
{
    /// <summary>
    /// Units are written as products ('*', '.' or a blank), quotients ('/', left to right),
    /// parentheses and powers ('^', negative or fractional, e.g. m^-3, s^0.5, m^(1/2)).
    /// The decimal exponent scales a value into the host's internal system, in which length
    /// counts in millimetres, mass in kilograms, time in seconds and angles in degrees:
    /// "m" gives Length^1 with exponent 3, "Pa" gives Mass Length^-1 Time^-2 with exponent -3.
    /// </summary>
    public static class UnitConversionUtil
    {
        private const double KelvinOffsetOfCelsius = 273.15;

        private class Dimension
        {
            public Dictionary<SIUnitType, double> Powers { get; } = new Dictionary<SIUnitType, double>();

            public double Exponent { get; set; }

            public Dimension Times(Dimension other)
            {
                var result = new Dimension { Exponent = Exponent + other.Exponent };
                foreach (var pair in Powers.Concat(other.Powers))
                {
                    result.Powers.TryGetValue(pair.Key, out var power);
                    result.Powers[pair.Key] = power + pair.Value;
                }
                return result;
            }

            public Dimension Pow(double power)
            {
                var result = new Dimension { Exponent = Exponent * power };
                foreach (var pair in Powers)
                {
                    result.Powers[pair.Key] = pair.Value * power;
                }
                return result;
            }
        }

        private class Symbol
        {
            public Symbol(double exponent, bool prefixable, params (SIUnitType Type, double Power)[] powers)
            {
                Exponent = exponent;
                Prefixable = prefixable;
                Powers = powers;
            }

            public double Exponent { get; }

            public bool Prefixable { get; }

            public (SIUnitType Type, double Power)[] Powers { get; }
        }

        // An SI-derived symbol: its factor to SI base units, plus 3 per power of length for the
        // millimetre count.
        private static Symbol Derived(double siFactor, bool prefixable, double mass, double length, double time)
        {
            return new Symbol(Math.Log10(siFactor) + 3.0 * length, prefixable,
                (SIUnitType.Mass, mass), (SIUnitType.Length, length), (SIUnitType.Time, time));
        }

        private static readonly Dictionary<string, Symbol> Symbols = new Dictionary<string, Symbol>
        {
            { "m", new Symbol(3.0, true, (SIUnitType.Length, 1.0)) },
            { "g", new Symbol(-3.0, true, (SIUnitType.Mass, 1.0)) },
            { "s", new Symbol(0.0, true, (SIUnitType.Time, 1.0)) },
            { "min", new Symbol(Math.Log10(60.0), false, (SIUnitType.Time, 1.0)) },
            { "h", new Symbol(Math.Log10(3600.0), false, (SIUnitType.Time, 1.0)) },
            { "Hz", new Symbol(0.0, true, (SIUnitType.Time, -1.0)) },
            // Temperatures inside compound units scale as differences: a degree Celsius is a
            // kelvin, a degree Fahrenheit is 5/9 of one.
            { "K", new Symbol(0.0, true, (SIUnitType.Temperature, 1.0)) },
            { "C", new Symbol(0.0, false, (SIUnitType.Temperature, 1.0)) },
            { "F", new Symbol(Math.Log10(5.0 / 9.0), false, (SIUnitType.Temperature, 1.0)) },
            { "mol", new Symbol(0.0, true, (SIUnitType.Amount, 1.0)) },
            { "deg", new Symbol(0.0, false, (SIUnitType.Angle, 1.0)) },
            { "rad", new Symbol(Math.Log10(180.0 / Math.PI), false, (SIUnitType.Angle, 1.0)) },
            { "%", new Symbol(-2.0, false) },
            { "Pa", Derived(1.0, true, 1.0, -1.0, -2.0) },
            { "bar", Derived(1e5, false, 1.0, -1.0, -2.0) },
            { "N", Derived(1.0, true, 1.0, 1.0, -2.0) },
            { "J", Derived(1.0, true, 1.0, 2.0, -2.0) },
            { "W", Derived(1.0, true, 1.0, 2.0, -3.0) },
        };

        private static readonly Dictionary<string, double> Prefixes = new Dictionary<string, double>
        {
            { "G", 9.0 },
            { "M", 6.0 },
            { "k", 3.0 },
            { "c", -2.0 },
            { "m", -3.0 },
            { "u", -6.0 },
            { "µ", -6.0 },
            { "n", -9.0 },
        };

        /// <summary>
        /// Splits a unit into base quantities with powers and a decimal exponent. An empty unit,
        /// "1" and "%" are dimensionless. Throws FormatException on a unit it cannot read.
        /// </summary>
        public static void DecomposeUnit(string unit, out SICompoundUnit siUnit, out double exponent)
        {
            var dimension = string.IsNullOrWhiteSpace(unit) ? new Dimension() : new Parser(unit).Parse();

            siUnit = new SICompoundUnit
            {
                Units = dimension.Powers
                    .Where(p => Math.Abs(p.Value) > 1e-12)
                    .OrderBy(p => p.Key)
                    .Select(p => new SIUnit { Type = p.Key, Power = p.Value })
                    .ToList()
            };
            exponent = dimension.Exponent;
        }

        /// <summary>
        /// Converts a bare temperature (K, C, F or a prefixed kelvin) to kelvin.
        /// </summary>
        public static ValueAndUnit ConvertTemperature(ValueAndUnit value, SIUnit target)
        {
            if (target.Type != SIUnitType.AbsoluteTemperature && target.Type != SIUnitType.Temperature)
            {
                throw new ArgumentException($"Cannot convert a temperature to {target.Type}.", nameof(target));
            }

            double kelvin;
            switch (value.Unit?.Trim())
            {
                case "C":
                    kelvin = value.Value + KelvinOffsetOfCelsius;
                    break;
                case "F":
                    kelvin = (value.Value - 32.0) * 5.0 / 9.0 + KelvinOffsetOfCelsius;
                    break;
                default:
                    DecomposeUnit(value.Unit, out var siUnit, out var exponent);
                    if (siUnit.Units.Count != 1 || siUnit.Units[0].Type != SIUnitType.Temperature || Math.Abs(siUnit.Units[0].Power - 1.0) > 1e-12)
                    {
                        throw new ArgumentException($"'{value.Unit}' is not a temperature unit.", nameof(value));
                    }
                    kelvin = value.Value * Math.Pow(10.0, exponent);
                    break;
            }

            return new ValueAndUnit { Value = kelvin, Unit = "K" };
        }

        private static Dimension Lookup(string name)
        {
            if (Symbols.TryGetValue(name, out var symbol))
            {
                return ToDimension(symbol, 0.0);
            }

            foreach (var prefix in Prefixes)
            {
                if (name.Length > prefix.Key.Length && name.StartsWith(prefix.Key, StringComparison.Ordinal)
                    && Symbols.TryGetValue(name.Substring(prefix.Key.Length), out var prefixed) && prefixed.Prefixable)
                {
                    return ToDimension(prefixed, prefix.Value);
                }
            }

            throw new FormatException($"Unknown unit symbol '{name}'.");
        }

        private static Dimension ToDimension(Symbol symbol, double prefixExponent)
        {
            var dimension = new Dimension { Exponent = symbol.Exponent + prefixExponent };
            foreach (var (type, power) in symbol.Powers)
            {
                dimension.Powers[type] = power;
            }
            return dimension;
        }

        private class Parser
        {
            private readonly string _text;
            private int _pos;

            public Parser(string text)
            {
                _text = text;
            }

            private bool AtEnd => _pos >= _text.Length;

            private char Current => _text[_pos];

            public Dimension Parse()
            {
                var result = ParseProduct();
                SkipBlanks();
                if (!AtEnd)
                {
                    throw Error("unexpected character");
                }
                return result;
            }

            // product := term (('*' | '.' | '/' | blank) term)*
            private Dimension ParseProduct()
            {
                var result = ParseTerm();
                while (true)
                {
                    var blank = SkipBlanks();
                    if (AtEnd || Current == ')')
                    {
                        return result;
                    }

                    if (Current == '*' || Current == '.')
                    {
                        _pos++;
                        result = result.Times(ParseTerm());
                    }
                    else if (Current == '/')
                    {
                        _pos++;
                        result = result.Times(ParseTerm().Pow(-1.0));
                    }
                    else if (blank)
                    {
                        result = result.Times(ParseTerm());
                    }
                    else
                    {
                        throw Error("expected an operator");
                    }
                }
            }

            // term := ( '(' product ')' | number | symbol ) ('^' power)?
            private Dimension ParseTerm()
            {
                SkipBlanks();
                if (AtEnd)
                {
                    throw Error("unit ends early");
                }

                Dimension factor;
                if (Current == '(')
                {
                    _pos++;
                    factor = ParseProduct();
                    SkipBlanks();
                    Expect(')');
                }
                else if (char.IsDigit(Current))
                {
                    var number = ReadNumber();
                    if (number <= 0.0)
                    {
                        throw Error("a factor must be positive");
                    }
                    factor = new Dimension { Exponent = Math.Log10(number) };
                }
                else if (Current == '%')
                {
                    _pos++;
                    factor = Lookup("%");
                }
                else if (char.IsLetter(Current))
                {
                    var start = _pos;
                    while (!AtEnd && char.IsLetter(Current))
                    {
                        _pos++;
                    }
                    factor = Lookup(_text.Substring(start, _pos - start));
                }
                else
                {
                    throw Error("expected a unit");
                }

                var afterFactor = _pos;
                SkipBlanks();
                if (!AtEnd && Current == '^')
                {
                    _pos++;
                    return factor.Pow(ParsePower());
                }
                _pos = afterFactor;
                return factor;
            }

            // power := signed number | '(' signed number ('/' signed number)? ')'
            private double ParsePower()
            {
                SkipBlanks();
                if (!AtEnd && Current == '(')
                {
                    _pos++;
                    var power = ReadSignedNumber();
                    SkipBlanks();
                    if (!AtEnd && Current == '/')
                    {
                        _pos++;
                        power /= ReadSignedNumber();
                    }
                    SkipBlanks();
                    Expect(')');
                    return power;
                }
                return ReadSignedNumber();
            }

            private double ReadSignedNumber()
            {
                SkipBlanks();
                var sign = 1.0;
                if (!AtEnd && (Current == '-' || Current == '+'))
                {
                    sign = Current == '-' ? -1.0 : 1.0;
                    _pos++;
                }
                return sign * ReadNumber();
            }

            private double ReadNumber()
            {
                var start = _pos;
                while (!AtEnd && (char.IsDigit(Current) || (Current == '.' && _pos + 1 < _text.Length && char.IsDigit(_text[_pos + 1]))))
                {
                    _pos++;
                }
                if (start == _pos)
                {
                    throw Error("expected a number");
                }
                return double.Parse(_text.Substring(start, _pos - start), CultureInfo.InvariantCulture);
            }

            private bool SkipBlanks()
            {
                var start = _pos;
                while (!AtEnd && char.IsWhiteSpace(Current))
                {
                    _pos++;
                }
                return _pos > start;
            }

            private void Expect(char c)
            {
                if (AtEnd || Current != c)
                {
                    throw Error($"expected '{c}'");
                }
                _pos++;
            }

            private FormatException Error(string message)
            {
                return new FormatException($"Cannot read unit '{_text}' at {_pos}: {message}.");
            }
        }
    }
}
