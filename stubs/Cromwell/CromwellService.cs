// Stand-in for the CPU solver service: instead of solving, it writes what it was handed (the
// entities and zones as Scheme, the convergence criterion and the iteration limit) into the output
// directory it is given, and returns the path of that file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Melmedex.Artemis.Proxy.Fluent.Cromwell.Service.Interface;
using Melmedex.Study.Fluent.Service.Datamodel;
using Melmedex.Study.Fluent.Service.Datamodel.Detail;

namespace Melmedex.Artemis.Proxy.Fluent.Cromwell.Service.Interface
{
    public interface ICromwellService
    {
        string SolveCpu(Tuple<List<EntityDto>, List<ZoneDto>> entitiesAndZones, double convergenceCriterion, int maxIterations, string outputDirectory);
    }
}

namespace Melmedex.Artemis.Proxy.Fluent.Cromwell.Service
{
    public class CromwellService : ICromwellService
    {
        public const string InputFileName = "cpu-solver-input.scm";

        public string SolveCpu(Tuple<List<EntityDto>, List<ZoneDto>> entitiesAndZones, double convergenceCriterion, int maxIterations, string outputDirectory)
        {
            var lines = entitiesAndZones.Item1
                .ToCompleteScheme(entitiesAndZones.Item2, new Dictionary<(string, string), List<string>>())
                .ToList();
            lines.Add($"(convergence-criterion . {convergenceCriterion.ToString(CultureInfo.InvariantCulture)})");
            lines.Add($"(max-iterations . {maxIterations})");

            var path = Path.Combine(outputDirectory, InputFileName);
            File.WriteAllLines(path, lines);
            return path;
        }
    }
}
