using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Melmedex.Artemis.Proxy.Fluent.DtoMapping
{
    /// <summary>
    /// Functionality to extract zone information from a mesh file.
    /// </summary>
    public partial class MeshZoneExtractor
    {
        /// <summary>
        /// Matches only lines that start with "(45", then a numeric id, a type token and a name
        /// that begins with a letter; the match is anchored at line start and ignores anything
        /// after the closing parenthesis.
        /// </summary>
        private static readonly Regex _regex = new Regex(@"^\(45\s+\((\d+)\s+(\S+)\s+([a-zA-Z][a-zA-Z0-9\-_]*)\s*\)", RegexOptions.Compiled);
        private readonly string _meshFilePath;
        private readonly bool _isAscii;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="meshFilePath">Path to mesh file.</param>
        /// <param name="isAscii">Whether the mesh file is in text format.</param>
        public MeshZoneExtractor(string meshFilePath, bool isAscii)
        {
            _meshFilePath = meshFilePath;
            _isAscii = isAscii;
        }

        /// <summary>
        /// Extract zone information from the lines provided.
        /// </summary>
        /// <param name="text">Text.</param>
        public static List<ZoneInfo> ExtractZoneInfo(IEnumerable<string> text)
        {
            var results = new List<ZoneInfo>();
            foreach (var line in text)
            {
                Match m = _regex.Match(line);
                if (m.Success)
                {
                    // A failed parse leaves id at 0, for instance when the digits overflow int, so
                    // such a zone is still added with id 0 rather than skipped.
                    int.TryParse(m.Groups[1].Value, out int id);
                    var type = m.Groups[2].Value;
                    var name = m.Groups[3].Value;
                    // Lines that do not match are skipped silently, so empty input or a file with
                    // no matching lines yields an empty list, never null.
                    results.Add(new ZoneInfo(id, name, type));
                }
            }

            return results;
        }

        /// <summary>
        /// Extract zone information.
        /// </summary>
        public List<ZoneInfo> ExtractZoneInfo()
        {
            // Binary files take a separate path; the regex is applied only to text files.
            if (!_isAscii)
            {
                return ExtractZoneInfoBinary();
            }

            return ExtractZoneInfoAscii();
        }

        private List<ZoneInfo> ExtractZoneInfoAscii()
        {
            // ReadLines streams the file lazily, and the file stays open only while the loop runs.
            return ExtractZoneInfo(File.ReadLines(_meshFilePath));
        }
    }
}
