// Stand-in for the solver client's Scheme helpers: solver-safe topology names and parentheses.
using System;
using System.Linq;
using System.Text;

namespace Melmedex.Study.Fluent.Service.Datamodel.Detail
{
    public static class FluentSchemeUtils
    {
        // Lower case, each whitespace character to '-', every character other than a-z, 0-9, '-'
        // and '_' dropped: "Fluid, Thermal 5" gives "fluid-thermal-5".
        public static string MakeFluentTopologyName(string name)
        {
            var result = new StringBuilder();
            foreach (var c in name.ToLowerInvariant())
            {
                if (char.IsWhiteSpace(c))
                {
                    result.Append('-');
                }
                else if ((c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '_')
                {
                    result.Append(c);
                }
            }

            return result.ToString();
        }

        // The guid's lower-case "D" form, which is also what it becomes inside "Type <guid>".
        public static string MakeFluentTopologyName(Guid id)
        {
            return MakeFluentTopologyName(id.ToString("D"));
        }

        public static string MakeFluentTopologyNames(string[] names)
        {
            return string.Join("-", names.Select(MakeFluentTopologyName));
        }

        public static string AddParentheses(string text)
        {
            return "(" + text + ")";
        }
    }
}
