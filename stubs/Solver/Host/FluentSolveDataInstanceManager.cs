// Stand-in for the host's record of solver results: keeps each registered output directory with
// its zone-to-face mapping, for the host to read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Melmedex.Artemis.Common.Fluent.SolveData.Instances
{
    public interface IFluentSolveDataInstanceManager
    {
        void Register(string outputDirectory, IReadOnlyList<Tuple<string, IEnumerable<uint>>> zoneMapping, IReadOnlyDictionary<string, string> properties);
    }

    public class SolveDataRecord
    {
        public SolveDataRecord(string outputDirectory, IReadOnlyList<Tuple<string, IReadOnlyList<uint>>> zoneMapping, IReadOnlyDictionary<string, string> properties)
        {
            OutputDirectory = outputDirectory;
            ZoneMapping = zoneMapping;
            Properties = properties;
        }

        public string OutputDirectory { get; }
        public IReadOnlyList<Tuple<string, IReadOnlyList<uint>>> ZoneMapping { get; }
        public IReadOnlyDictionary<string, string> Properties { get; }
    }

    public class FluentSolveDataInstanceManager : IFluentSolveDataInstanceManager
    {
        private readonly List<SolveDataRecord> _records = new List<SolveDataRecord>();

        public IReadOnlyList<SolveDataRecord> Records => _records;

        public void Register(string outputDirectory, IReadOnlyList<Tuple<string, IEnumerable<uint>>> zoneMapping, IReadOnlyDictionary<string, string> properties)
        {
            var mapping = zoneMapping
                .Select(z => Tuple.Create(z.Item1, (IReadOnlyList<uint>)z.Item2.ToList()))
                .ToList();
            _records.Add(new SolveDataRecord(outputDirectory, mapping, properties));
        }
    }
}
