/*
 * The three overloads differ only in how the mesh and parts arrive: an acmo file with a pmdb file
 * path, an acmo file with a part manager, or an IAssemblyMesh with a part manager. Each also takes
 * named selections of uint ids and an output file path.
 */
using System.Collections.Generic;

using Melmedex.JIDL.Common.Interop.AnsStdObjects;
using Melmedex.JIDL.Common.Interop.DSPartMgr;

namespace Melmedex.Artemis.Proxy.Fluent
{
    /// <summary>
    /// Converter from an assembly mesh to the solver's mesh format.
    /// </summary>
    public interface IAcmo2Fluent
    {
        bool Convert(string acmoFilePath, string pmdbFilePath, IDictionary<string, List<uint>> namedSelections, string outputFilePath);

        bool Convert(string acmoFilePath, IPmPartMgr partManager, IDictionary<string, List<uint>> namedSelections, string outputFilePath);

        bool Convert(IAssemblyMesh assemblyMesh, IPmPartMgr partManager, IDictionary<string, List<uint>> namedSelections, string outputFilePath);
    }
}
