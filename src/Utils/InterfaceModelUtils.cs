/*
 * Rewrites a gzip-compressed, line-based case file so that the wall zones of thermal interfaces
 * carry the thickness, heat generation rate and material of their interface model.
 * CorrectAnyInterfaceModelDataInCasFile runs the steps in order: it builds the name-to-data map
 * from the simulation context, reads every line into memory, passes the lines through a state
 * machine and writes them to a new gzip file. The state machine keeps a flag and the current
 * interface's data across lines. An interface wall header turns the flag on, and the property
 * lines after it are replaced until a different zone header appears.
 */
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Coupling;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Melmedex.Artemis.Proxy.Fluent.Utils
{
    internal static class InterfaceModelUtils
    {
        internal static void CorrectAnyInterfaceModelDataInCasFile(SolveContext context, string asciiCasFilePath, string correctedCasFilePath)
        {
            var interfaceNameToModelData = GetThermalInterfaceModelDictionary(context);

            var casFileContents = Decompress(asciiCasFilePath);

            var correctedCasFileContents = CorrectAnyInterfaceModelsStateInFile(interfaceNameToModelData, casFileContents);

            Compress(correctedCasFilePath, correctedCasFileContents);
        }

        private static IEnumerable<string> Decompress(string asciiCasFilePath)
        {
            var lines = new List<string>();

            using (var originalFileStream = File.OpenRead(asciiCasFilePath))
            {
                using (var decompressionStream = new GZipStream(originalFileStream, CompressionMode.Decompress, true))
                {
                    using (var streamReader = new StreamReader(decompressionStream))
                    {
                        while (!streamReader.EndOfStream)
                        {
                            // Trailing whitespace is trimmed here, so the matching later sees
                            // lines without trailing spaces and the rewritten file keeps none.
                            lines.Add(streamReader.ReadLine()?.TrimEnd());
                        }

                        return lines;
                    }
                }
            }
        }

        private static void Compress(string asciiCasFilePath, IEnumerable<string> content)
        {
            using (var originalFileStream = File.Create(asciiCasFilePath))
            {
                using (var compressionStream = new GZipStream(originalFileStream, CompressionMode.Compress, true))
                {
                    using (var streamWriter = new StreamWriter(compressionStream))
                    {
                        foreach (var lineContent in content)
                        {
                            // Lines are written with "\n" endings on every platform, not
                            // Environment.NewLine.
                            streamWriter.Write($"{lineContent}\n");
                        }
                    }
                }
            }
        }

        private static IEnumerable<string> CorrectAnyInterfaceModelsStateInFile(
            IReadOnlyDictionary<string, ThermalInterfaceModelData> interfaceNameToModelData, 
            IEnumerable<string> content)
        {
            var correctedFileContent = new List<string>();

            var shouldOverwrite = false;

            // This empty placeholder is never written out: the flag only turns on together with an
            // assignment of real data.
            var currentModelData = new ThermalInterfaceModelData();

            foreach (var schemeLine in content)
            {
                // The header line of an interface itself is always copied unchanged; only the
                // lines after it are rewritten.
                var isInterfaceZone = IsWallZone(schemeLine) && interfaceNameToModelData.ContainsKey(GetBaseName(schemeLine));

                var overwrittenLine = schemeLine;

                if (shouldOverwrite)
                {
                    // These matches replace the whole line, so any indentation or other text on it
                    // is lost. Only zero-valued thickness and heat generation entries are
                    // replaced; nonzero ones stay as they are.
                    if (schemeLine.Contains("(d . 0)"))
                    {
                        overwrittenLine = $"(d . {currentModelData.Thickness.ToString(CultureInfo.InvariantCulture)})";
                    }
                    else if (schemeLine.Contains("(q-dot (constant . 0)"))
                    {
                        overwrittenLine = $"(q-dot (constant . {currentModelData.HeatGenerationRate.ToString(CultureInfo.InvariantCulture)}) (profile \"\" \"\"))";
                    }
                    else if (schemeLine.Trim().StartsWith("(material ."))
                    {
                        overwrittenLine = "(material . " + currentModelData.WallMaterial + ")";
                    }
                    // A wall header of another interface switches to that interface's data; any other
                    // zone header ends the overwriting.
                    else if (isInterfaceZone)
                    {
                        currentModelData = interfaceNameToModelData[GetBaseName(schemeLine)];
                    }
                    else if (IsZoneId(schemeLine))
                    {
                        shouldOverwrite = false;
                    }
                }
                else if (isInterfaceZone)
                {
                    shouldOverwrite = true;

                    currentModelData = interfaceNameToModelData[GetBaseName(schemeLine)];
                }

                correctedFileContent.Add(overwrittenLine);
            }

            return correctedFileContent;
        }

        private static bool IsWallZone(string schemeLine)
        {
            return IsZoneId(schemeLine) && IsWallZoneType(schemeLine);
        }

        private static bool IsZoneId(string schemeLine)
        {
            // A line counts as a zone header only by this prefix at column zero; indented lines
            // never match.
            return schemeLine.StartsWith("(39");
        }

        private static bool IsWallZoneType(string schemeLine)
        {
            var zoneIdSplitted = schemeLine.Split(' ');

            // Headers whose name contains "-src" or "-trg" are left out even when the type is
            // wall.
            return zoneIdSplitted.Length == 5 && // wall zone id has 5 columns
                zoneIdSplitted[2] == "wall" && // wall zone's type is wall
                !zoneIdSplitted[3].Contains("-src") &&
                !zoneIdSplitted[3].Contains("-trg");
        }

        private static string GetBaseName(string zoneId)
        {
            var zoneIdSplitted = zoneId.Split(' ');

            if (zoneIdSplitted.Length != 5)
            {
                return string.Empty;
            }

            // Keeps the text before the first "-wall"; for example, "pad-wall-1" gives "pad", and
            // a name without "-wall" is returned whole. Lines without five tokens give an empty
            // name.
            return zoneIdSplitted[3].Split("-wall")[0];
        }

        private static Dictionary<string, ThermalInterfaceModelData> GetThermalInterfaceModelDictionary(SolveContext context)
        {
            var interfaceNameToModelData = new Dictionary<string, ThermalInterfaceModelData>();

            // Maps the object id of each region interface found in any physics condition to its
            // name. ToDictionary throws if the same id appears twice.
            var interfaceToName = context.Simulation.PhysicsRegions
                .SelectMany(r => r.Value.PhysicsConditions.Select(o => o.Value.BaseDefinition).OfType<RegionInterface>())
                .ToDictionary(r => r.ObjectId, r => r.ToFluentName());

            foreach (var thermalInterfaceModel in context.Simulation.AuxiliaryDefinitions.Values
                                                    .Select(value => value.BaseDefinition)
                                                    .OfType<Simulation.Contracts.Data.Objects.Physics.Fluid.ThermalInterfaceModel>())
            {
                // The indexer throws if a model refers to an interface that no physics condition
                // contains; a later model for the same name replaces an earlier one.
                interfaceNameToModelData[interfaceToName[thermalInterfaceModel.RegionInterface]] = 
                    new ThermalInterfaceModelData(
                                        thermalInterfaceModel.Thickness.ToSI(),
                                        thermalInterfaceModel.HeatGenerationRate.ToSI(),
                                        thermalInterfaceModel.ToFluentMaterialName());
            }

            return interfaceNameToModelData;
        }
    }

    /// <summary>
    /// Holds one interface's values after SI conversion; they cannot be changed after construction.
    /// The parameterless constructor leaves zero values and a null material.
    /// </summary>
    internal class ThermalInterfaceModelData
    {
        internal double Thickness { get; }
        internal double HeatGenerationRate { get; }
        internal string WallMaterial { get; }

        internal ThermalInterfaceModelData(double thickness, double heatGenerationRate, string wallMaterial)
        {
            Thickness = thickness;
            HeatGenerationRate = heatGenerationRate;
            WallMaterial = wallMaterial;
        }

        public ThermalInterfaceModelData()
        {
        }
    }
}
