using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Melmedex.Artemis.Proxy.Fluent.Utils
{
    /// <summary>
    /// Reads the sections of the solver's default-state dump. A section starts with a line that
    /// holds only "(" and the section name, and ends with the next line that holds only ")". A
    /// sliding interface is one line of its section:
    /// (interface "name" (side1 "zone") (side2 "zone") (coupled-walls . #f)).
    /// </summary>
    public static class SettingsReader
    {
        public const string NameIndex = "name-index";
        public const string SlidingInterface = "sliding-interface";

        private const string CoupledWallsOff = "(coupled-walls . #f)";
        private const string CoupledWallsOn = "(coupled-walls . #t)";
        private static readonly Regex InterfaceName = new Regex("^\\s*\\(interface \"([^\"]*)\"");

        /// <summary>
        /// Returns the requested sections whole, header and closing line included, in the order
        /// they appear in the lines.
        /// </summary>
        public static List<string> ExtractRequestedSections(IEnumerable<string> lines, params string[] sections)
        {
            var headers = new HashSet<string>(sections.Select(s => "(" + s));
            var result = new List<string>();
            var inSection = false;

            foreach (var line in lines)
            {
                if (!inSection && headers.Contains(line.Trim()))
                {
                    inSection = true;
                }

                if (inSection)
                {
                    result.Add(line);
                    if (line.Trim() == ")")
                    {
                        inSection = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Switches the coupled-wall flag on for the named interfaces of the sliding-interface
        /// section; every other line is kept as it is.
        /// </summary>
        public static List<string> EnableCoupledWallsForInterfaces(List<string> settingContents, IEnumerable<string> interfaceNames)
        {
            var names = new HashSet<string>(interfaceNames);
            var result = new List<string>();
            var inSlidingInterfaces = false;

            foreach (var line in settingContents)
            {
                var trimmed = line.Trim();
                if (trimmed == "(" + SlidingInterface)
                {
                    inSlidingInterfaces = true;
                }
                else if (trimmed == ")")
                {
                    inSlidingInterfaces = false;
                }

                var match = InterfaceName.Match(line);
                if (inSlidingInterfaces && match.Success && names.Contains(match.Groups[1].Value))
                {
                    result.Add(line.Replace(CoupledWallsOff, CoupledWallsOn));
                }
                else
                {
                    result.Add(line);
                }
            }

            return result;
        }
    }
}
