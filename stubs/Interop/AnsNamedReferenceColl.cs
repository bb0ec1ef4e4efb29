// Stand-in for the interop standard objects: named collections of geometry references (region
// interface sides) and the assembly mesh interface that holds them.
using System;
using System.Collections.Generic;
using System.Linq;

using Melmedex.JIDL.Common.Interop.AnsCoreObjects.ANSCOREOBJECTSLib;
using Melmedex.JIDL.Common.Interop.AnsStdObjects.ANSSTDOBJECTSLib;

namespace Melmedex.JIDL.Common.Interop.AnsStdObjects
{
    public enum _eNamedReferenceCollSource
    {
        REGION_INTERFACE_1,
        REGION_INTERFACE_2,
        REGION_INTERFACE_COMBINED
    }

    public interface IAnsNamedReferenceCollColl
    {
        IReadOnlyList<AnsNamedReferenceColl> Items { get; }

        void AddNamedReferenceColl(AnsNamedReferenceColl namedReferenceColl);
    }

    public interface IAssemblyMesh
    {
        IAnsNamedReferenceCollColl NamedReferenceCollColl { get; }

        // Element count of each meshed body, by body id.
        IReadOnlyDictionary<uint, int> BodyElementCounts { get; }

        void ClearNamedReferenceCollColl();
    }
}

namespace Melmedex.JIDL.Common.Interop.AnsStdObjects.ANSSTDOBJECTSLib
{
    public class AnsNamedReferenceColl
    {
        public string Name { get; private set; }
        public _eNamedReferenceCollSource Source { get; private set; }
        public IReadOnlyList<AnsReference> References { get; private set; } = new List<AnsReference>();

        public void InitFromAnsReferenceColl(AnsReferenceColl referenceColl, string name, _eNamedReferenceCollSource source)
        {
            if (referenceColl == null)
            {
                throw new ArgumentNullException(nameof(referenceColl));
            }

            Name = name;
            Source = source;
            References = referenceColl.References.ToList();
        }
    }

    public class AnsNamedReferenceCollColl : IAnsNamedReferenceCollColl
    {
        private readonly List<AnsNamedReferenceColl> _items = new List<AnsNamedReferenceColl>();

        public IReadOnlyList<AnsNamedReferenceColl> Items => _items;

        public void AddNamedReferenceColl(AnsNamedReferenceColl namedReferenceColl)
        {
            _items.Add(namedReferenceColl);
        }

        public void Clear()
        {
            _items.Clear();
        }
    }
}
