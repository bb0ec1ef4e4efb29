// Stand-in for the host platform's geometry and mesh views: bodies and faces with ids and areas,
// a Location resolved to their views, and the part manager and assembly mesh that the host hands
// out by pointer (interop stand-ins filled from the same geometry).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Melmedex.Artemis.Contracts.Data.Locations;
using Melmedex.Artemis.Data.Contracts.Views;
using Melmedex.JIDL.Common.Interop.DSPartMgr.DSPARTMGRLib;
using Melmedex.JIDL.Common.Interop.HydraMesh.HydraMeshLib;

namespace Melmedex.Artemis.Geometry.Data.Contracts.Views
{
    public class TopologyReference
    {
        public TopologyReference(int id)
        {
            Id = id;
        }

        public int Id { get; }
    }

    public interface ITopologyView
    {
        TopologyReference Reference { get; }
    }

    public interface IPartView
    {
        TopologyReference Reference { get; }
    }

    public interface IBodyView : ITopologyView
    {
        IEnumerable<IFaceView> Faces { get; }
    }

    public interface IFaceView : ITopologyView
    {
        IEnumerable<IBodyView> Bodies { get; }
        IPartView Part { get; }
        double SurfaceArea { get; }
    }

    public interface IGeometryView
    {
        ISet<ITopologyView> GetTopologyLocationView(Location location, ISimulationView simulation);
        bool TryGetPartManagerPointer(out IntPtr partManagerPointer);
    }

    /// <summary>
    /// The host's geometry: one part holding bodies, and faces each bounding one or two bodies.
    /// Views are made once, so the same face is always the same object.
    /// </summary>
    public class GeometryModel : IGeometryView
    {
        private readonly Dictionary<int, BodyView> _bodies = new Dictionary<int, BodyView>();
        private readonly Dictionary<int, FaceView> _faces = new Dictionary<int, FaceView>();
        private readonly PartView _part = new PartView { Reference = new TopologyReference(1) };
        private IntPtr _partManagerPointer;

        public IReadOnlyCollection<IBodyView> Bodies => _bodies.Values;

        public void AddBody(int bodyId)
        {
            _bodies.Add(bodyId, new BodyView { Reference = new TopologyReference(bodyId) });
        }

        public void AddFace(int faceId, double surfaceArea, params int[] bodyIds)
        {
            var face = new FaceView
            {
                Reference = new TopologyReference(faceId),
                Part = _part,
                SurfaceArea = surfaceArea,
                BodyList = bodyIds.Select(id => _bodies[id]).ToList()
            };
            _faces.Add(faceId, face);
            foreach (var body in face.BodyList)
            {
                body.FaceList.Add(face);
            }
        }

        public ISet<ITopologyView> GetTopologyLocationView(Location location, ISimulationView simulation)
        {
            var views = new HashSet<ITopologyView>();
            views.UnionWith(location.BodyIds.Select(id => _bodies[id]));
            views.UnionWith(location.FaceIds.Select(id => _faces[id]));
            return views;
        }

        /// <summary>
        /// The part manager is built once from the bodies and their faces.
        /// </summary>
        public bool TryGetPartManagerPointer(out IntPtr partManagerPointer)
        {
            if (_partManagerPointer == IntPtr.Zero && _bodies.Any())
            {
                var partManager = new DSPartMgr();
                partManager.Initialize();
                foreach (var body in _bodies.Values)
                {
                    partManager.AddBody((uint)body.Reference.Id, body.FaceList.Select(f => (uint)f.Reference.Id));
                }
                _partManagerPointer = GCHandle.ToIntPtr(GCHandle.Alloc(partManager));
            }

            partManagerPointer = _partManagerPointer;
            return partManagerPointer != IntPtr.Zero;
        }

        private class PartView : IPartView
        {
            public TopologyReference Reference { get; set; }
        }

        private class BodyView : IBodyView
        {
            public TopologyReference Reference { get; set; }
            public List<FaceView> FaceList { get; } = new List<FaceView>();
            public IEnumerable<IFaceView> Faces => FaceList;
        }

        private class FaceView : IFaceView
        {
            public TopologyReference Reference { get; set; }
            public List<BodyView> BodyList { get; set; }
            public IEnumerable<IBodyView> Bodies => BodyList;
            public IPartView Part { get; set; }
            public double SurfaceArea { get; set; }
        }
    }
}

namespace Melmedex.Artemis.Mesh.Data.Contracts.Views
{
    using Melmedex.Artemis.Geometry.Data.Contracts.Views;

    public interface IMeshView
    {
        bool TryGetHydraPointer(out IntPtr assemblyMeshPointer);
    }

    /// <summary>
    /// The host's mesh of a geometry: a number of elements per body, handed out as one assembly
    /// mesh.
    /// </summary>
    public class MeshModel : IMeshView
    {
        private readonly GeometryModel _geometry;
        private readonly int _elementsPerBody;
        private IntPtr _assemblyMeshPointer;

        public MeshModel(GeometryModel geometry, int elementsPerBody)
        {
            _geometry = geometry;
            _elementsPerBody = elementsPerBody;
        }

        public bool TryGetHydraPointer(out IntPtr assemblyMeshPointer)
        {
            if (_assemblyMeshPointer == IntPtr.Zero && _elementsPerBody > 0)
            {
                var assemblyMesh = new ACMOAssemblyRegionMesh();
                foreach (var body in _geometry.Bodies)
                {
                    assemblyMesh.AddBody((uint)body.Reference.Id, _elementsPerBody);
                }
                _assemblyMeshPointer = GCHandle.ToIntPtr(GCHandle.Alloc(assemblyMesh));
            }

            assemblyMeshPointer = _assemblyMeshPointer;
            return assemblyMeshPointer != IntPtr.Zero;
        }
    }
}
