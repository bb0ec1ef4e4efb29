// Stand-in for the external CFD solver: what one solver instance holds (zones with their values,
// sliding interfaces, the settings entities and zone mappings it was given).
using System.Collections.Generic;

namespace Melmedex.Study.Fluent.Service.Impl
{
    public class SolverZone
    {
        public const string DefaultWallMaterial = "aluminum";

        public SolverZone(int id, string name, string type)
        {
            Id = id;
            Name = name;
            Type = type;
            Material = type == "wall" ? DefaultWallMaterial : null;
        }

        public int Id { get; }
        public string Name { get; }
        public string Type { get; }

        // Wall zones only: the wall material, the wall thickness (m) and the heat generation rate.
        public string Material { get; internal set; }
        public double Thickness { get; internal set; }
        public double HeatGenerationRate { get; internal set; }

        // Every other value, as Scheme text by property symbol.
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();
    }

    public class SlidingInterface
    {
        public SlidingInterface(string name, string side1, string side2, bool coupledWalls)
        {
            Name = name;
            Side1 = side1;
            Side2 = side2;
            CoupledWalls = coupledWalls;
        }

        public string Name { get; }
        public string Side1 { get; }
        public string Side2 { get; }
        public bool CoupledWalls { get; }
    }

    internal class SettingsEntity
    {
        public SettingsEntity(string name, string kind)
        {
            Name = name;
            Kind = kind;
        }

        public string Name { get; }
        public string Kind { get; }
        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();
    }

    internal class ZoneMapping
    {
        public ZoneMapping(string name, string type, List<string> zones)
        {
            Name = name;
            Type = type;
            Zones = zones;
        }

        public string Name { get; }
        public string Type { get; }
        public List<string> Zones { get; }
    }
}
