// Stand-in for the solver client's Scheme writer: turns settings entities, zones and zone
// mappings into the lines of a Scheme settings text that the solver reads.
//
// Layout (one item per line):
//   (entity "<name>" <kind>          one block per entity, kind from the class name
//     (<property> . <value>)         every public property but Name; null values are left out
//   )
//   (zones
//     (zone <id> "<name>" <type>)
//   )
//   (zone-mappings
//     (mapping "<name>" <type> ("<zone>" ...))
//   )
// Values: #t/#f, invariant numbers, "strings", enum values as symbols, lists as (a b), and
// entities as their quoted names (an entity met only inside another one gets its own block).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Melmedex.Study.Fluent.Service.Datamodel.Detail
{
    public static class SchemeExtensions
    {
        public static IEnumerable<string> ToCompleteScheme(
            this IEnumerable<EntityDto> entities,
            IList<ZoneDto> zones,
            Dictionary<(string, string), List<string>> fluentMappings)
        {
            var lines = new List<string> { ";; settings written by the solver client datamodel" };

            var all = entities.ToList();
            var known = new HashSet<EntityDto>(all, ReferenceEqualityComparer.Instance);
            for (var i = 0; i < all.Count; i++)
            {
                WriteEntity(all[i], lines, all, known);
            }

            lines.Add("(zones");
            foreach (var zone in zones)
            {
                lines.Add($"  (zone {zone.Id} {SchemeText.Quote(zone.Name)} {zone.ZoneType ?? "unspecified"})");
            }

            lines.Add(")");

            lines.Add("(zone-mappings");
            foreach (var mapping in fluentMappings)
            {
                var zoneNames = string.Join(" ", mapping.Value.Select(SchemeText.Quote));
                lines.Add($"  (mapping {SchemeText.Quote(mapping.Key.Item1)} {mapping.Key.Item2} ({zoneNames}))");
            }

            lines.Add(")");
            return lines;
        }

        private static void WriteEntity(EntityDto entity, List<string> lines, List<EntityDto> all, HashSet<EntityDto> known)
        {
            lines.Add($"(entity {SchemeText.Quote(entity.Name)} {Kind(entity.GetType())}");
            foreach (var property in entity.GetType().GetProperties())
            {
                if (property.Name == nameof(EntityDto.Name) || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }

                var value = Format(property.GetValue(entity), all, known);
                if (value != null)
                {
                    lines.Add($"  ({SchemeText.Symbol(property.Name)} . {value})");
                }
            }

            lines.Add(")");
        }

        private static string Kind(Type type)
        {
            var name = type.Name.EndsWith("Dto") ? type.Name.Substring(0, type.Name.Length - 3) : type.Name;
            return SchemeText.Symbol(name);
        }

        private static string Format(object value, List<EntityDto> all, HashSet<EntityDto> known)
        {
            switch (value)
            {
                case null:
                    return null;
                case string text:
                    return SchemeText.Quote(text);
                case bool flag:
                    return flag ? "#t" : "#f";
                case Enum symbol:
                    return SchemeText.Symbol(symbol.ToString());
                case double number:
                    return SchemeText.Number(number);
                case float number:
                    return SchemeText.Number(number);
                case IFormattable number:
                    return number.ToString(null, CultureInfo.InvariantCulture);
                case EntityDto entity:
                    if (known.Add(entity))
                    {
                        all.Add(entity);
                    }

                    return SchemeText.Quote(entity.Name);
                case IEnumerable items:
                    var parts = items.Cast<object>().Select(item => Format(item, all, known) ?? "()");
                    return "(" + string.Join(" ", parts) + ")";
                default:
                    return SchemeText.Quote(value.ToString());
            }
        }
    }
}
