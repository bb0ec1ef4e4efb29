// Stand-in for the part manager of the geometry interop: assemblies of bodies and their faces.
// Its file form is text (all bodies go to assembly 1):
//   pmdb-stand-in 1
//   body <bodyId> <faceId> <faceId> ...
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

using Melmedex.JIDL.Common.Interop.DSPartMgr.DSPARTMGRLib;

namespace Melmedex.JIDL.Common.Interop.DSPartMgr
{
    public interface IPmPartMgr
    {
        PmAssemblies Assemblies { get; }

        void Initialize();

        void LoadFromFile(string path);
    }
}

namespace Melmedex.JIDL.Common.Interop.DSPartMgr.DSPARTMGRLib
{
    public class PmAssembly
    {
        private readonly Dictionary<uint, List<uint>> _bodyFaces = new Dictionary<uint, List<uint>>();

        public PmAssembly(int id)
        {
            Id = id;
        }

        public int Id { get; }

        // Face ids of each body, by body id.
        public IReadOnlyDictionary<uint, List<uint>> BodyFaces => _bodyFaces;

        public void AddBody(uint bodyId, IEnumerable<uint> faceIds)
        {
            _bodyFaces[bodyId] = faceIds.ToList();
        }
    }

    // Assemblies counted from 1.
    public class PmAssemblies
    {
        private readonly List<PmAssembly> _items = new List<PmAssembly>();

        public int Count => _items.Count;

        public PmAssembly this[int index] => _items[index - 1];

        public void Add(PmAssembly assembly)
        {
            _items.Add(assembly);
        }
    }

    public class DSPartMgr : IPmPartMgr
    {
        public const string FormLine = "pmdb-stand-in 1";

        public PmAssemblies Assemblies { get; private set; }

        public void Initialize()
        {
            Assemblies = new PmAssemblies();
            Assemblies.Add(new PmAssembly(1));
        }

        public void AddBody(uint bodyId, IEnumerable<uint> faceIds)
        {
            FirstAssembly().AddBody(bodyId, faceIds);
        }

        // Adds the bodies of the file to assembly 1; throws on a missing file or one not of the form.
        public void LoadFromFile(string path)
        {
            var assembly = FirstAssembly();
            var lines = File.ReadAllLines(path);
            if (lines.Length == 0 || lines[0].Trim() != FormLine)
            {
                throw new InvalidDataException($"'{path}' is not a part database file (first line must be '{FormLine}').");
            }

            var bodies = new List<(uint, List<uint>)>();
            for (var i = 1; i < lines.Length; i++)
            {
                var parts = lines[i].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                {
                    continue;
                }

                var ids = parts.Skip(1).Select(ParseId).ToList();
                if (parts[0] != "body" || ids.Count == 0 || ids.Contains(null))
                {
                    throw new InvalidDataException($"'{path}' line {i + 1}: expected 'body <bodyId> <faceId> ...'.");
                }

                bodies.Add((ids[0].Value, ids.Skip(1).Select(id => id.Value).ToList()));
            }

            foreach (var (bodyId, faceIds) in bodies)
            {
                assembly.AddBody(bodyId, faceIds);
            }
        }

        private PmAssembly FirstAssembly()
        {
            if (Assemblies == null)
            {
                throw new InvalidOperationException("The part manager is not initialized.");
            }

            return Assemblies[1];
        }

        private static uint? ParseId(string text)
        {
            return uint.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out var id) ? id : (uint?)null;
        }
    }
}
