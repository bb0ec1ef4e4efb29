// Stand-in for the host platform's solve context: what the host hands a module for one solve (the
// simulation, its geometry and mesh, the model, the output directory and a logger).
using Melmedex.Artemis.Data.Contracts.Views;
using Melmedex.Artemis.Geometry.Data.Contracts.Views;
using Melmedex.Artemis.Mesh.Data.Contracts.Views;
using Microsoft.Extensions.Logging;

namespace Melmedex.Artemis.Proxy.Module.Contracts.Contexts
{
    public class SolveContext
    {
        public ISimulationView Simulation { get; set; }
        public IGeometryView Geometry { get; set; }
        public IMeshView Mesh { get; set; }
        public ModelView Model { get; set; } = new ModelView();
        public string OutputDirectory { get; set; }
        public ILogger Logger { get; set; }
    }

    public class ModelView
    {
        public ModelMaterials Materials { get; set; } = new ModelMaterials();
    }

    public class ModelMaterials
    {
        /// <summary>
        /// The material a volume zone takes when no assignment covers it.
        /// </summary>
        public NamedMaterial ZoneMaterialDefault { get; set; } = new NamedMaterial("aluminum");
    }

    public class NamedMaterial
    {
        private readonly string _name;

        public NamedMaterial(string name)
        {
            _name = name;
        }

        public string GetName() => _name;
    }
}
