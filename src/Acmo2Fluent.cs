/*
 * Turns an assembly region mesh and a part manager into a Fluent output file through a COM
 * translator, reporting success as a bool. The two path-based overloads create the COM objects,
 * restore the mesh from the ACMO file and, in the first, load the part manager from a PMDB file.
 * They then hand off to the object-based overload, which packs the named selections and calls the
 * translator. No overload lets an exception escape; each logs it and returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Melmedex.JIDL.Common.Interop.AnsStdObjects;
using Melmedex.JIDL.Common.Interop.DSPartMgr;
using Melmedex.JIDL.Common.Interop.HydraMesh.HydraMeshLib;
using Melmedex.JIDL.Common.Interop.IcemGateway;
using Melmedex.JIDL.Common.Interop.IcemGateway.ICEMGATEWAYLib;
using Melmedex.JIDL.Common.Interop.DSPartMgr.DSPARTMGRLib;
using Melmedex.JIDL.Runtime.InteropServices;

using Microsoft.Extensions.Logging;

namespace Melmedex.Artemis.Proxy.Fluent
{
    /// <summary>
    /// Function converter from ACMO to Fluent.
    /// </summary>
    public class Acmo2Fluent : IAcmo2Fluent
    {
        private readonly ILogger<Acmo2Fluent> _logger;

        /// <summary>
        /// Constructor.
        /// </summary>
        public Acmo2Fluent(ILogger<Acmo2Fluent> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Convert ACMO region to fluent format.
        /// </summary>
        public bool Convert(string acmoFilePath, string pmdbFilePath, IDictionary<string, List<uint>> namedSelections, string outputFilePath)
        {
            try
            {
                var assemblyMesh = AnsCommonInterop.CreateComObject<ACMOAssemblyRegionMesh>();
                // The mesh object is created empty and its state is restored from the ACMO file
                // before it is passed on.
                assemblyMesh.Resume(acmoFilePath);

                var partManager = AnsCommonInterop.CreateComObject<DSPartMgr>();
                // The part manager is initialized before the database file is loaded into it.
                partManager.Initialize();
                partManager.LoadFromFile(pmdbFilePath);

                // The inner overload catches its own exceptions, logs them at Error level and
                // returns false, so the catch below only sees failures from creating or loading
                // the COM objects, logged at Debug level.
                return Convert(assemblyMesh, partManager, namedSelections, outputFilePath);
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "An exception was caught trying to convert mesh to Fluent format.");
            }

            return false;
        }

        /// <summary>
        /// Convert ACMO region to fluent format.
        /// </summary>
        public bool Convert(string acmoFilePath, IPmPartMgr partManager, IDictionary<string, List<uint>> namedSelections, string outputFilePath)
        {
            try
            {
                var assemblyMesh = AnsCommonInterop.CreateComObject<ACMOAssemblyRegionMesh>();
                assemblyMesh.Resume(acmoFilePath);

                // As in the first overload, only mesh creation or restore failures reach this
                // catch; translator failures are handled inside the call.
                return Convert(assemblyMesh, partManager, namedSelections, outputFilePath);
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "An exception was caught trying to convert mesh to Fluent format.");
            }

            return false;
        }

        /// <summary>
        /// Convert ACMO region to fluent format.
        /// </summary>
        public bool Convert(IAssemblyMesh assemblyMesh, IPmPartMgr partManager, IDictionary<string, List<uint>> namedSelections, string outputFilePath)
        {
            try
            {
                var assemblies = partManager.Assemblies;
                var count = assemblies.Count;

                var assembly = assemblies[1];
                var assemblyId = assembly.Id;

                // Flattens the named selections into one id array in which each selection's ids
                // follow their count. For {"a": [5, 6], "b": [9]} the array is [2, 5, 6, 1, 9]; an
                // empty selection adds just [0], and an empty dictionary gives an empty array.
                var nSuppressableIds = namedSelections.SelectMany(kvp =>
                {
                    var list = new List<uint> { (uint)kvp.Value.Count };
                    list.AddRange(kvp.Value);
                    return list;
                }).ToArray();

                // Names go in a separate array, so the i-th name pairs with the i-th
                // count-prefixed block because both arrays come from enumerating the same
                // dictionary with nothing changed in between.
                var nSuppressableKeys = namedSelections.Keys.ToArray();

                // Status starts at 0 and is passed by reference, so the result is true unless the
                // translator writes a nonzero code into it.
                int status = 0;

                var translator = AnsCommonInterop.CreateComObject<IGTranslator>();
                // The selection count given here must match both the number of blocks in the id
                // array and the number of names, which holds because all three come from
                // namedSelections.
                translator.ACMO2Fluent(assemblyMesh, partManager, outputFilePath, namedSelections.Count, nSuppressableIds, nSuppressableKeys, 1, 1, 0, 0, ref status);

                _logger.LogInformation($"ACMO2Fluent return code: {status}");

                // Any nonzero return code is reported as failure; the code itself is only logged.
                return status == 0;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An exception was caught trying to convert mesh to Fluent format.");
            }

            return false;
        }
    }
}
