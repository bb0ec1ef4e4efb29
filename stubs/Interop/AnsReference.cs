// Stand-in for the interop core objects: a reference to a geometry entity and a collection of them.
using System.Collections.Generic;

namespace Melmedex.JIDL.Common.Interop.AnsCoreObjects.ANSCOREOBJECTSLib
{
    public class AnsReference
    {
        public uint GeomReferenceId { get; set; }
        public uint GeomReferenceType { get; set; }
        public uint PartId { get; set; }
    }

    public class AnsReferenceColl
    {
        private readonly List<AnsReference> _references = new List<AnsReference>();

        public IReadOnlyList<AnsReference> References => _references;

        public void AddReference(AnsReference reference)
        {
            _references.Add(reference);
        }
    }
}
