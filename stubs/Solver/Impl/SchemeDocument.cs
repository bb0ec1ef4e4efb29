// Stand-in for the external CFD solver's reader and writer of its Scheme-like text files: the
// settings file, the default-state dump and the case (and data) text. All are line based:
//   (key . value)                         a top-level value
//   (entity "<name>" <kind> ... )         an entity block, one (key . value) per line, ends with ")"
//   (<section> ... )                      a section: the header line alone, its items one per line,
//                                         then a line ")"; the sections are zones, zone-mappings,
//                                         name-index, sliding-interface, and any other kept as
//                                         (key . value) items (defaults, data)
//   (39 (<id> <type> <name> 1)( ... ))    a case zone section, body lines (key . value), ends "))"
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Melmedex.Study.Fluent.Service.Datamodel.Detail;

namespace Melmedex.Study.Fluent.Service.Impl
{
    internal class SchemeDocument
    {
        public const string NameIndexSection = "name-index";
        public const string SlidingInterfaceSection = "sliding-interface";

        private const string Str = "(\"(?:[^\"\\\\]|\\\\.)*\")";
        private static readonly Regex KeyValue = new Regex(@"^\(([^\s()]+) \. (.*)\)$");
        private static readonly Regex SectionHeader = new Regex(@"^\(([a-z][a-z0-9\-]*)$");
        private static readonly Regex EntityHeader = new Regex(@"^\(entity " + Str + @" (\S+)$");
        private static readonly Regex ZoneLine = new Regex(@"^\(zone (-?\d+) " + Str + @" (\S+)\)$");
        private static readonly Regex NameIndexLine = new Regex(@"^\((-?\d+) " + Str + @" (\S+)\)$");
        private static readonly Regex MappingLine = new Regex(@"^\(mapping " + Str + @" (\S+) \((.*)\)\)$");
        private static readonly Regex QuotedString = new Regex(Str);
        private static readonly Regex InterfaceLine = new Regex(
            @"^\(interface " + Str + @" \(side1 " + Str + @"\) \(side2 " + Str + @"\) \(coupled-walls \. (#t|#f)\)\)$");
        private static readonly Regex CaseZoneHeader = new Regex(@"^\(39 \((-?\d+) (\S+) (\S+) (\S+)\)\($");
        private static readonly Regex HeatGeneration = new Regex(@"^\(q-dot \(constant \. ([^\s()]+)\)");

        public Dictionary<string, string> Values { get; } = new Dictionary<string, string>();
        public Dictionary<string, Dictionary<string, string>> Sections { get; } = new Dictionary<string, Dictionary<string, string>>();
        public List<SettingsEntity> Entities { get; } = new List<SettingsEntity>();
        public List<SolverZone> Zones { get; } = new List<SolverZone>();
        public List<SolverZone> NameIndex { get; } = new List<SolverZone>();
        public List<SolverZone> CaseZones { get; } = new List<SolverZone>();
        public List<ZoneMapping> Mappings { get; } = new List<ZoneMapping>();
        public List<SlidingInterface> Interfaces { get; } = new List<SlidingInterface>();

        public static SchemeDocument Read(IEnumerable<string> text)
        {
            var document = new SchemeDocument();
            var lines = text.Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith(";")).ToList();
            var i = 0;
            while (i < lines.Count)
            {
                var line = lines[i++];
                Match m;
                if ((m = CaseZoneHeader.Match(line)).Success)
                {
                    var zone = new SolverZone(int.Parse(m.Groups[1].Value), m.Groups[3].Value, m.Groups[2].Value);
                    for (; i < lines.Count && lines[i] != "))"; i++)
                    {
                        document.ReadZoneValue(zone, lines[i]);
                    }

                    i++;
                    document.CaseZones.Add(zone);
                }
                else if ((m = EntityHeader.Match(line)).Success)
                {
                    var entity = new SettingsEntity(SchemeText.Unquote(m.Groups[1].Value), m.Groups[2].Value);
                    for (; i < lines.Count && lines[i] != ")"; i++)
                    {
                        var value = KeyValue.Match(lines[i]);
                        if (value.Success)
                        {
                            entity.Values[value.Groups[1].Value] = value.Groups[2].Value;
                        }
                    }

                    i++;
                    document.Entities.Add(entity);
                }
                else if ((m = SectionHeader.Match(line)).Success)
                {
                    var section = m.Groups[1].Value;
                    for (; i < lines.Count && lines[i] != ")"; i++)
                    {
                        document.ReadSectionItem(section, lines[i]);
                    }

                    i++;
                }
                else if ((m = KeyValue.Match(line)).Success)
                {
                    document.Values[m.Groups[1].Value] = m.Groups[2].Value;
                }
            }

            return document;
        }

        private void ReadZoneValue(SolverZone zone, string line)
        {
            Match m;
            if ((m = HeatGeneration.Match(line)).Success)
            {
                zone.HeatGenerationRate = SchemeText.ParseNumber(m.Groups[1].Value);
            }
            else if ((m = KeyValue.Match(line)).Success)
            {
                var key = m.Groups[1].Value;
                var value = m.Groups[2].Value;
                if (key == "material")
                {
                    zone.Material = SchemeText.Unquote(value);
                }
                else if (key == "d")
                {
                    zone.Thickness = SchemeText.ParseNumber(value);
                }
                else
                {
                    zone.Values[key] = value;
                }
            }
        }

        private void ReadSectionItem(string section, string line)
        {
            Match m;
            switch (section)
            {
                case "zones":
                    if ((m = ZoneLine.Match(line)).Success)
                    {
                        Zones.Add(new SolverZone(int.Parse(m.Groups[1].Value), SchemeText.Unquote(m.Groups[2].Value), m.Groups[3].Value));
                    }

                    break;
                case NameIndexSection:
                    if ((m = NameIndexLine.Match(line)).Success)
                    {
                        NameIndex.Add(new SolverZone(int.Parse(m.Groups[1].Value), SchemeText.Unquote(m.Groups[2].Value), m.Groups[3].Value));
                    }

                    break;
                case "zone-mappings":
                    if ((m = MappingLine.Match(line)).Success)
                    {
                        var zones = QuotedString.Matches(m.Groups[3].Value).Select(z => SchemeText.Unquote(z.Value)).ToList();
                        Mappings.Add(new ZoneMapping(SchemeText.Unquote(m.Groups[1].Value), m.Groups[2].Value, zones));
                    }

                    break;
                case SlidingInterfaceSection:
                    if ((m = InterfaceLine.Match(line)).Success)
                    {
                        Interfaces.Add(new SlidingInterface(
                            SchemeText.Unquote(m.Groups[1].Value),
                            SchemeText.Unquote(m.Groups[2].Value),
                            SchemeText.Unquote(m.Groups[3].Value),
                            m.Groups[4].Value == "#t"));
                    }

                    break;
                default:
                    if ((m = KeyValue.Match(line)).Success)
                    {
                        if (!Sections.TryGetValue(section, out var values))
                        {
                            values = new Dictionary<string, string>();
                            Sections[section] = values;
                        }

                        values[m.Groups[1].Value] = m.Groups[2].Value;
                    }

                    break;
            }
        }

        public static IEnumerable<string> EntityLines(IEnumerable<SettingsEntity> entities)
        {
            foreach (var entity in entities)
            {
                yield return $"(entity {SchemeText.Quote(entity.Name)} {entity.Kind}";
                foreach (var value in entity.Values)
                {
                    yield return $"  ({value.Key} . {value.Value})";
                }

                yield return ")";
            }
        }

        public static IEnumerable<string> MappingLines(IEnumerable<ZoneMapping> mappings)
        {
            yield return "(zone-mappings";
            foreach (var mapping in mappings)
            {
                var zones = string.Join(" ", mapping.Zones.Select(SchemeText.Quote));
                yield return $"  (mapping {SchemeText.Quote(mapping.Name)} {mapping.Type} ({zones}))";
            }

            yield return ")";
        }

        public static IEnumerable<string> NameIndexLines(IEnumerable<SolverZone> zones)
        {
            yield return "(" + NameIndexSection;
            foreach (var zone in zones)
            {
                yield return $"  ({zone.Id} {SchemeText.Quote(zone.Name)} {zone.Type})";
            }

            yield return ")";
        }

        public static IEnumerable<string> InterfaceLines(IEnumerable<SlidingInterface> interfaces)
        {
            yield return "(" + SlidingInterfaceSection;
            foreach (var si in interfaces)
            {
                var coupled = si.CoupledWalls ? "#t" : "#f";
                yield return $"  (interface {SchemeText.Quote(si.Name)} (side1 {SchemeText.Quote(si.Side1)}) (side2 {SchemeText.Quote(si.Side2)}) (coupled-walls . {coupled}))";
            }

            yield return ")";
        }

        public static IEnumerable<string> CaseZoneLines(IEnumerable<SolverZone> zones)
        {
            foreach (var zone in zones)
            {
                yield return $"(39 ({zone.Id} {zone.Type} {zone.Name} 1)(";
                if (zone.Type == "wall")
                {
                    yield return $"(material . {zone.Material})";
                    yield return $"(d . {SchemeText.Number(zone.Thickness)})";
                    yield return $"(q-dot (constant . {SchemeText.Number(zone.HeatGenerationRate)}) (profile \"\" \"\"))";
                }

                foreach (var value in zone.Values)
                {
                    yield return $"({value.Key} . {value.Value})";
                }

                yield return "))";
            }
        }
    }
}
