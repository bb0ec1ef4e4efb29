// Stand-in for the mesh translator of the meshing gateway: writes a text mesh file with one
// "(45 (id type name)())" zone line per named selection, typed from the part manager's bodies and
// faces and from the region-interface collections on the assembly mesh.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using Melmedex.JIDL.Common.Interop.AnsStdObjects;
using Melmedex.JIDL.Common.Interop.DSPartMgr;

namespace Melmedex.JIDL.Common.Interop.IcemGateway
{
    public interface IGTranslator
    {
        // Status: 0 written; 1 the arguments or the flattened ids do not match the count and keys;
        // 2 an id is not a body or a face of the part manager, or a selection mixes them;
        // 3 the file cannot be written. The four int options are taken and not used here.
        void ACMO2Fluent(IAssemblyMesh assemblyMesh, IPmPartMgr partManager, string outputFilePath, int count, uint[] flattenedIds, string[] keys, int option1, int option2, int option3, int option4, ref int status);
    }
}

namespace Melmedex.JIDL.Common.Interop.IcemGateway.ICEMGATEWAYLib
{
    public class GTranslator : IGTranslator
    {
        public void ACMO2Fluent(IAssemblyMesh assemblyMesh, IPmPartMgr partManager, string outputFilePath, int count, uint[] flattenedIds, string[] keys, int option1, int option2, int option3, int option4, ref int status)
        {
            status = Translate(assemblyMesh, partManager, outputFilePath, count, flattenedIds, keys);
        }

        private static int Translate(IAssemblyMesh assemblyMesh, IPmPartMgr partManager, string outputFilePath, int count, uint[] flattenedIds, string[] keys)
        {
            if (assemblyMesh == null || partManager?.Assemblies == null || flattenedIds == null || keys == null || count != keys.Length)
            {
                return 1;
            }

            // Each group is its id count followed by that many ids.
            var selections = new List<(string Name, uint[] Ids)>();
            var position = 0;
            for (var i = 0; i < count; i++)
            {
                if (position >= flattenedIds.Length || flattenedIds[position] > flattenedIds.Length - position - 1)
                {
                    return 1;
                }

                var length = (int)flattenedIds[position];
                selections.Add((keys[i], flattenedIds.Skip(position + 1).Take(length).ToArray()));
                position += length + 1;
            }

            if (position != flattenedIds.Length)
            {
                return 1;
            }

            var bodies = new HashSet<uint>();
            var faces = new HashSet<uint>();
            for (var i = 1; i <= partManager.Assemblies.Count; i++)
            {
                foreach (var body in partManager.Assemblies[i].BodyFaces)
                {
                    bodies.Add(body.Key);
                    faces.UnionWith(body.Value);
                }
            }

            var text = new StringBuilder();
            text.Append("(0 \"mesh written by the mesh translator stand-in\")\n");
            foreach (var body in assemblyMesh.BodyElementCounts.OrderBy(b => b.Key))
            {
                text.Append($"(0 \"body {body.Key} elements {body.Value}\")\n");
            }

            var zoneId = 1;
            foreach (var (name, ids) in selections)
            {
                string type;
                if (ids.Length > 0 && ids.All(bodies.Contains))
                {
                    type = "fluid";
                }
                else if (ids.All(faces.Contains))
                {
                    type = IsInterfaceSide(assemblyMesh, name, ids) ? "interface" : "wall";
                }
                else
                {
                    return 2;
                }

                text.Append($"(45 ({zoneId} {type} {name})())\n");
                zoneId++;
            }

            try
            {
                File.WriteAllText(outputFilePath, text.ToString());
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                return 3;
            }

            return 0;
        }

        // "<interface>_side1"/"_side2" whose faces are on that side of the interface's collection.
        private static bool IsInterfaceSide(IAssemblyMesh assemblyMesh, string name, uint[] faceIds)
        {
            _eNamedReferenceCollSource source;
            if (name.EndsWith("_side1", StringComparison.Ordinal))
            {
                source = _eNamedReferenceCollSource.REGION_INTERFACE_1;
            }
            else if (name.EndsWith("_side2", StringComparison.Ordinal))
            {
                source = _eNamedReferenceCollSource.REGION_INTERFACE_2;
            }
            else
            {
                return false;
            }

            var interfaceName = name.Substring(0, name.Length - "_side1".Length);
            return assemblyMesh.NamedReferenceCollColl.Items
                .Where(c => c.Name == interfaceName && c.Source == source)
                .Any(c => faceIds.All(id => c.References.Any(r => r.GeomReferenceId == id)));
        }
    }
}
