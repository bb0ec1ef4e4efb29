// Stand-in for the assembly mesh of the mesh library: the element count of each meshed body, and
// the named reference collections attached to it. Its file form is text:
//   acmo-stand-in 1
//   body <bodyId> <elementCount>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using Melmedex.JIDL.Common.Interop.AnsStdObjects;
using Melmedex.JIDL.Common.Interop.AnsStdObjects.ANSSTDOBJECTSLib;

namespace Melmedex.JIDL.Common.Interop.HydraMesh.HydraMeshLib
{
    public class ACMOAssemblyRegionMesh : IAssemblyMesh
    {
        public const string FormLine = "acmo-stand-in 1";

        private readonly Dictionary<uint, int> _bodyElementCounts = new Dictionary<uint, int>();
        private readonly AnsNamedReferenceCollColl _namedReferenceCollColl = new AnsNamedReferenceCollColl();

        public IAnsNamedReferenceCollColl NamedReferenceCollColl => _namedReferenceCollColl;

        public IReadOnlyDictionary<uint, int> BodyElementCounts => _bodyElementCounts;

        public void AddBody(uint bodyId, int elementCount)
        {
            if (elementCount < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(elementCount));
            }

            _bodyElementCounts[bodyId] = elementCount;
        }

        // Replaces the bodies with those of the file; throws on a missing file or one not of the form.
        public void Resume(string path)
        {
            var lines = File.ReadAllLines(path);
            if (lines.Length == 0 || lines[0].Trim() != FormLine)
            {
                throw new InvalidDataException($"'{path}' is not an assembly mesh file (first line must be '{FormLine}').");
            }

            var counts = new Dictionary<uint, int>();
            for (var i = 1; i < lines.Length; i++)
            {
                var parts = lines[i].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }

                if (parts.Length != 3 || parts[0] != "body"
                    || !uint.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out var bodyId)
                    || !int.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out var elementCount))
                {
                    throw new InvalidDataException($"'{path}' line {i + 1}: expected 'body <bodyId> <elementCount>'.");
                }

                counts[bodyId] = elementCount;
            }

            _bodyElementCounts.Clear();
            foreach (var pair in counts)
            {
                _bodyElementCounts[pair.Key] = pair.Value;
            }
        }

        public void ClearNamedReferenceCollColl()
        {
            _namedReferenceCollColl.Clear();
        }
    }
}
