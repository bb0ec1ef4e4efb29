// Stand-in for the external CFD solver: one solver instance behind a controller. It reads the text
// mesh, dumps its default state, loads Scheme settings (zones, entities, sliding interfaces),
// writes and reads text cases, runs iterations that it publishes on its event connection, and
// answers zone and surface queries from the zones it holds. File layouts: see SchemeDocument.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using Melmedex.Study.Fluent.Service.Datamodel.Detail;
using Melmedex.Study.Fluent.Service.Grpc;
using Melmedex.Study.Fluent.Service.Interface;

namespace Melmedex.Study.Fluent.Service.Impl
{
    public class SolverController : IControllerApi
    {
        // The mesh's zone lines: "(45 (<id> <type> <name>)())".
        private static readonly Regex MeshZoneLine = new Regex(@"^\(45\s+\((\d+)\s+(\S+)\s+([a-zA-Z][a-zA-Z0-9\-_]*)\s*\)");
        private static readonly string[] CellZoneTypes = { "fluid", "solid", "interior" };

        private readonly FluentGrpcConnection _connection;
        private readonly List<(int Iteration, double Progress)> _history = new List<(int Iteration, double Progress)>();
        private List<SolverZone> _zones = new List<SolverZone>();
        private List<SlidingInterface> _interfaces = new List<SlidingInterface>();
        private List<SettingsEntity> _entities = new List<SettingsEntity>();
        private List<ZoneMapping> _mappings = new List<ZoneMapping>();
        private List<SolverZone> _surfaces = new List<SolverZone>();

        public SolverController(int processCount = 1)
        {
            ProcessCount = processCount;
            _connection = new FluentGrpcConnection(this);
        }

        public int ProcessCount { get; }
        public string MeshPath { get; private set; }
        public bool PolyhedralMesh { get; private set; }
        public bool MeshImproved { get; private set; }
        public bool EnergyEquationRobustness { get; private set; }
        public int IterationsRun { get; private set; }

        public FluentGrpcConnection GetFluentGrpcConnection()
        {
            return _connection;
        }

        // The instance is given back: no more events go out.
        public void Close()
        {
            _connection.Close();
        }

        internal void LoadMesh(string meshPath, string dumpPath, bool convertToPoly, bool keepSettings)
        {
            if (!File.Exists(meshPath))
            {
                throw new FileNotFoundException($"The solver cannot read the mesh: '{meshPath}' does not exist.", meshPath);
            }

            var zones = new List<SolverZone>();
            // Only the zone lines are read here; nodes, faces and cells are skipped, so unlike a
            // real mesh read no geometry is loaded, and any file with at least one matching zone
            // line is accepted.
            foreach (var line in File.ReadLines(meshPath))
            {
                var m = MeshZoneLine.Match(line);
                if (m.Success)
                {
                    zones.Add(new SolverZone(int.Parse(m.Groups[1].Value), m.Groups[3].Value, m.Groups[2].Value));
                }
            }

            if (zones.Count == 0)
            {
                throw new InvalidDataException($"The mesh '{meshPath}' holds no zone line.");
            }

            _zones = zones;
            MeshPath = meshPath;
            PolyhedralMesh = convertToPoly;
            MeshImproved = false;
            EnergyEquationRobustness = false;
            IterationsRun = 0;
            _history.Clear();
            if (!keepSettings)
            {
                _entities = new List<SettingsEntity>();
                _mappings = new List<ZoneMapping>();
            }

            _interfaces = PairInterfaceZones(zones);
            RecreateBoundarySurfaces();
            File.WriteAllLines(dumpPath, DefaultStateLines());
        }

        // Interface zones "<name>_side1" and "<name>_side2" make the sliding interface "<name>".
        private static List<SlidingInterface> PairInterfaceZones(IEnumerable<SolverZone> zones)
        {
            return zones
                .Where(z => z.Type == "interface")
                .GroupBy(z => Regex.Replace(z.Name, "_side[12]$", string.Empty))
                .Where(g => g.Count() == 2)
                .Select(g => g.OrderBy(z => z.Name, StringComparer.Ordinal).ToList())
                .Select(sides => new SlidingInterface(
                    Regex.Replace(sides[0].Name, "_side[12]$", string.Empty), sides[0].Name, sides[1].Name, false))
                .ToList();
        }

        private IEnumerable<string> DefaultStateLines()
        {
            var lines = new List<string>
            {
                ";; default state of the solver after reading the mesh",
                $"(mesh-file . {SchemeText.Quote(MeshPath)})",
                $"(poly-mesh . {Bool(PolyhedralMesh)})",
                "(defaults",
                $"  (zone-count . {_zones.Count})",
                $"  (cell-zone-count . {_zones.Count(z => CellZoneTypes.Contains(z.Type))})",
                $"  (sliding-interface-count . {_interfaces.Count})",
                "  (viscous-model . laminar)",
                "  (energy-equation . #f)",
                $"  (process-count . {ProcessCount})",
                ")"
            };
            lines.AddRange(SchemeDocument.NameIndexLines(_zones));
            lines.AddRange(SchemeDocument.InterfaceLines(_interfaces));
            return lines;
        }

        internal void LoadSettings(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException($"The solver cannot read the settings: '{path}' does not exist.", path);
            }

            var document = SchemeDocument.Read(File.ReadLines(path));
            _entities = document.Entities;
            _mappings = document.Mappings;
            _interfaces = document.Interfaces;

            var zones = document.Zones.Count > 0 ? document.Zones : document.NameIndex;
            foreach (var zone in zones)
            {
                ApplyEntityValues(zone);
            }

            MakeInterfaceZones(zones);
            _zones = zones;
            RecreateBoundarySurfaces();
        }

        // A zone takes the values of the entity of its own name, or of the entity whose mapping
        // lists it; a wall takes the entity's thermal wall material.
        private void ApplyEntityValues(SolverZone zone)
        {
            var entity = _entities.FirstOrDefault(e => e.Name == zone.Name)
                ?? _entities.FirstOrDefault(e => _mappings.Any(m => m.Name == e.Name && m.Zones.Contains(zone.Name)));
            if (entity == null)
            {
                return;
            }

            foreach (var value in entity.Values)
            {
                zone.Values[value.Key] = value.Value;
            }

            if (zone.Type == "wall" && entity.Values.TryGetValue("thermal-wall-material", out var material))
            {
                zone.Material = SchemeText.Unquote(material);
            }
        }

        // Per sliding interface: the solver's own interface surfaces "<name>-src" and "<name>-trg",
        // a wall "<side>-non-overlapping" per side; then, for the interfaces with coupled walls,
        // the walls "<name>-wall-1" and "<name>-wall-2".
        private void MakeInterfaceZones(List<SolverZone> zones)
        {
            var nextId = zones.Count == 0 ? 1 : zones.Max(z => z.Id) + 1;
            foreach (var si in _interfaces)
            {
                foreach (var side in new[] { si.Side1, si.Side2 })
                {
                    if (!zones.Any(z => z.Name == side))
                    {
                        throw new InvalidDataException($"The sliding interface '{si.Name}' names the zone '{side}', which the settings do not hold.");
                    }
                }

                zones.Add(new SolverZone(nextId++, si.Name + "-src", "interface"));
                zones.Add(new SolverZone(nextId++, si.Name + "-trg", "interface"));
                zones.Add(new SolverZone(nextId++, si.Side1 + "-non-overlapping", "wall"));
                zones.Add(new SolverZone(nextId++, si.Side2 + "-non-overlapping", "wall"));
            }

            foreach (var si in _interfaces.Where(i => i.CoupledWalls))
            {
                zones.Add(new SolverZone(nextId++, si.Name + "-wall-1", "wall"));
                zones.Add(new SolverZone(nextId++, si.Name + "-wall-2", "wall"));
            }
        }

        internal void ExportAsciiCasFile(string path)
        {
            using (var file = File.Create(path))
            using (var gzip = new GZipStream(file, CompressionMode.Compress))
            using (var writer = new StreamWriter(gzip))
            {
                foreach (var line in CaseLines())
                {
                    writer.Write(line + "\n");
                }
            }
        }

        // Reads a case written by ExportAsciiCasFile or the persistence calls (gzip or plain text).
        internal void ReadCasFile(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException($"The solver cannot read the case: '{path}' does not exist.", path);
            }

            var document = SchemeDocument.Read(ReadText(path));
            if (document.CaseZones.Count == 0)
            {
                throw new InvalidDataException($"The case '{path}' holds no zone section.");
            }

            _zones = document.CaseZones;
            _entities = document.Entities;
            _mappings = document.Mappings;
            _interfaces = document.Interfaces;
            MeshPath = document.Values.TryGetValue("mesh-file", out var mesh) ? SchemeText.Unquote(mesh) : path;
            PolyhedralMesh = document.Values.TryGetValue("poly-mesh", out var poly) && poly == "#t";
            MeshImproved = document.Values.TryGetValue("mesh-improved", out var improved) && improved == "#t";
            EnergyEquationRobustness = document.Values.TryGetValue("energy-robustness", out var robust) && robust == "#t";
            _history.Clear();
            IterationsRun = document.Sections.TryGetValue("data", out var data) && data.TryGetValue("iterations", out var count)
                ? int.Parse(count)
                : 0;
            RecreateBoundarySurfaces();
        }

        private static List<string> ReadText(string path)
        {
            var bytes = File.ReadAllBytes(path);
            Stream stream = new MemoryStream(bytes);
            if (bytes.Length > 1 && bytes[0] == 0x1f && bytes[1] == 0x8b)
            {
                stream = new GZipStream(stream, CompressionMode.Decompress);
            }

            var lines = new List<string>();
            using (var reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lines.Add(line);
                }
            }

            return lines;
        }

        private IEnumerable<string> CaseLines()
        {
            var lines = new List<string>
            {
                "(0 \"case written by the solver\")",
                $"(mesh-file . {SchemeText.Quote(MeshPath ?? string.Empty)})",
                $"(poly-mesh . {Bool(PolyhedralMesh)})",
                $"(mesh-improved . {Bool(MeshImproved)})",
                $"(energy-robustness . {Bool(EnergyEquationRobustness)})"
            };
            lines.AddRange(SchemeDocument.EntityLines(_entities));
            lines.AddRange(SchemeDocument.MappingLines(_mappings));
            lines.AddRange(SchemeDocument.InterfaceLines(_interfaces));
            lines.AddRange(SchemeDocument.CaseZoneLines(_zones));
            return lines;
        }

        // The case as plain text; with data, a data section with the iterations run follows.
        internal void SaveCase(string path, bool withData)
        {
            var lines = CaseLines().ToList();
            if (withData)
            {
                lines.Add("(data");
                lines.Add($"  (iterations . {IterationsRun})");
                lines.AddRange(_history.Select(h => $"  (iteration {h.Iteration} {SchemeText.Number(h.Progress)})"));
                lines.Add(")");
            }

            var directory = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(directory);
            File.WriteAllLines(path, lines);
        }

        internal void ImproveMeshQuality()
        {
            RequireMesh();
            // Only a flag is set in this stub; the mesh is left as it was, which a real quality
            // improvement does not do.
            MeshImproved = true;
        }

        internal void ActivateEnergyEquationRobustness()
        {
            EnergyEquationRobustness = true;
        }

        // Runs the iterations one by one; each is published with its number in this run and the
        // fraction of the run done, and the run is appended to "solve.trn" in the working directory.
        internal void Solve(string workingDir, bool overrideInput, int maxIterations)
        {
            RequireMesh();
            if (maxIterations < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(maxIterations), maxIterations, "The number of iterations cannot be negative.");
            }

            var transcript = new List<string> { $"solve: {maxIterations} iterations after {IterationsRun}, override input: {overrideInput}" };
            // No equations are solved in this stub. Each iteration only advances the counter and
            // reports i/maxIterations as progress, so with 4 iterations the second reports 0.5,
            // while a real solver iteration does the numerical work.
            for (var i = 1; i <= maxIterations; i++)
            {
                var progress = (double)i / maxIterations;
                IterationsRun++;
                _history.Add((IterationsRun, progress));
                transcript.Add($"iteration {IterationsRun} progress {SchemeText.Number(progress)}");
                _connection.Publish(i, progress);
            }

            if (!string.IsNullOrEmpty(workingDir))
            {
                Directory.CreateDirectory(workingDir);
                File.AppendAllLines(Path.Combine(workingDir, "solve.trn"), transcript);
            }
        }

        // One surface per boundary zone (every zone that is not a cell zone), numbered from 0 in
        // zone id order.
        internal void RecreateBoundarySurfaces()
        {
            _surfaces = _zones.Where(z => !CellZoneTypes.Contains(z.Type)).OrderBy(z => z.Id).ToList();
        }

        internal Dictionary<string, int> SurfaceIds()
        {
            return _surfaces.Select((zone, index) => (zone.Name, index)).ToDictionary(s => s.Name, s => s.index);
        }

        internal Dictionary<string, int> ZoneIds()
        {
            return _zones.ToDictionary(z => z.Name, z => z.Id);
        }

        private void RequireMesh()
        {
            if (_zones.Count == 0)
            {
                throw new InvalidOperationException("The solver has no mesh or case loaded.");
            }
        }

        private static string Bool(bool value)
        {
            return value ? "#t" : "#f";
        }
    }
}
