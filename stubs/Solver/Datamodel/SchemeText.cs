// Stand-in for the solver client's Scheme text helpers, shared by the settings writer and the
// solver's readers: strings, numbers and symbol names in Scheme form.
using System;
using System.Globalization;
using System.Text;

namespace Melmedex.Study.Fluent.Service.Datamodel.Detail
{
    internal static class SchemeText
    {
        public static string Quote(string text)
        {
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        // A quoted string loses its quotes and escapes; any other text is returned as it is.
        public static string Unquote(string text)
        {
            if (text.Length < 2 || text[0] != '"' || text[text.Length - 1] != '"')
            {
                return text;
            }

            var result = new StringBuilder();
            for (var i = 1; i < text.Length - 1; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length - 1)
                {
                    i++;
                }

                result.Append(text[i]);
            }

            return result.ToString();
        }

        public static string Number(double value)
        {
            if (double.IsNaN(value))
            {
                return "+nan.0";
            }

            if (double.IsInfinity(value))
            {
                return value > 0 ? "+inf.0" : "-inf.0";
            }

            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        // Numbers are read in the invariant culture only, as the solver reads them.
        public static double ParseNumber(string text)
        {
            switch (text)
            {
                case "+nan.0":
                    return double.NaN;
                case "+inf.0":
                    return double.PositiveInfinity;
                case "-inf.0":
                    return double.NegativeInfinity;
            }

            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value))
            {
                return value;
            }

            throw new FormatException($"'{text}' is not a number.");
        }

        // "MixedBulkTemperatureAndRadiation" gives "mixed-bulk-temperature-and-radiation",
        // "KOmegaGEKO" gives "k-omega-geko", "Direction1X" gives "direction1-x".
        public static string Symbol(string pascalName)
        {
            var result = new StringBuilder();
            for (var i = 0; i < pascalName.Length; i++)
            {
                var c = pascalName[i];
                if (i > 0 && char.IsUpper(c))
                {
                    var previous = pascalName[i - 1];
                    var nextIsLower = i + 1 < pascalName.Length && char.IsLower(pascalName[i + 1]);
                    if (!char.IsUpper(previous) || nextIsLower)
                    {
                        result.Append('-');
                    }
                }

                result.Append(char.ToLowerInvariant(c));
            }

            return result.ToString();
        }
    }
}
