/*
 * Drives one Fluent session through a solve or a case export, starting from an Artemis solve
 * context. SetUp does the shared work in a fixed order. It converts the assembly mesh to a Fluent
 * mesh file and reads that file's zones back. It preloads the mesh to capture its default
 * settings, then writes and loads a generated settings file. After that it may add monitors and
 * reload, patch thermal interface models, improve the mesh and enable energy robustness. Solve and
 * Save each call SetUp first and then solve or save through the same controller. Every operation
 * reuses the fixed file paths set in the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Melmedex.Artemis.Proxy.Fluent.DtoMapping;
using Melmedex.Artemis.Proxy.Fluent.Utils;
using Microsoft.Extensions.Logging;

using System.IO.Compression;

using Melmedex.Artemis.Common.Fluent.SolveData.Instances;
using Melmedex.Artemis.Common.FluentInstance.Instance;
using Melmedex.Artemis.Contracts.Data.Objects;
using Melmedex.Artemis.Geometry.Data.Contracts.Views;
using Melmedex.Artemis.Mesh.Data.Contracts.Views;
using Melmedex.Artemis.Module.Contracts.Handlers.Operations;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Coupling;
using Melmedex.JIDL.Runtime.InteropServices;
using Melmedex.Study.Fluent.Service.Datamodel;
using Melmedex.Study.Fluent.Service.Datamodel.Detail;
using Melmedex.Study.Fluent.Service.Grpc;
using Melmedex.Study.Fluent.Service.Impl;
using Melmedex.Study.Fluent.Service.Interface;
using static Melmedex.Artemis.Proxy.Fluent.Utils.ZoneUtils;
using AnsStdObjects = Melmedex.JIDL.Common.Interop.AnsStdObjects;

namespace Melmedex.Artemis.Proxy.Fluent.Operator
{
    /// <summary>
    /// Holds one Fluent instance's controller, the solve and persistence APIs built on it, and
    /// fixed file paths. Repeated operations on the same operator overwrite the same mesh, settings
    /// and case files.
    /// </summary>
    public class FluentOperator
    {
        /// <summary>
        /// Read once from the instance and copied into the RpDto that every settings file is built
        /// from.
        /// </summary>
        private readonly int _currentVersion;
        private readonly string _fluentMeshFilePath;
        private readonly string _fluentCasH5FilePath;
        /// <summary>
        /// Save writes this exported case, while Solve writes the project case with results, so a
        /// save does not overwrite solved output.
        /// </summary>
        private readonly string _exportedCasH5FilePath;
        /// <summary>
        /// Scratch case files in the working directory that are created and then deleted within
        /// ExportCaseAndReread and CorrectAnyInterfaceModels.
        /// </summary>
        private readonly string _fluentCasGzFilePath;
        private readonly string _correctedFluentCasGzFilePath;
        private readonly IControllerApi _controller;
        private readonly ISolveApi _solveApi;
        private readonly IPersistenceApi _saveApi;
        private readonly MapperRepo _mapperRepo;
        private readonly IAcmo2Fluent _acmo2Fluent;
        private readonly ILogger<FluentOperator> _logger;
        private readonly string _workingDir;

        /// <summary>
        /// Paths are normalised to forward slashes. For example, a working directory of C:\work
        /// becomes C:/work, so the mesh path is C:/work/meshoutput.msh.
        /// </summary>
        public FluentOperator(
            MapperRepo mapperRepo,
            IAcmo2Fluent acmo2Fluent,
            ILogger<FluentOperator> logger,
            IFluentInstance fluentInstance)
        {
            _mapperRepo = mapperRepo;
            _acmo2Fluent = acmo2Fluent;
            _logger = logger;
            _currentVersion = fluentInstance.CurrentVersion();
            _controller = fluentInstance.GetControllerApi();
            // Both APIs wrap the same controller, so they act on the one Fluent session.
            _solveApi = new SolveApi(_controller);
            _saveApi = new PersistenceApi(_controller);
            var outputDir = fluentInstance.GetOutputDirectory();
            // The directory is passed as the file name with an empty directory, so Path.Combine
            // returns it unchanged and only the slashes are replaced.
            _workingDir = ToFluentFilePath(fluentInstance.GetWorkingDirectory());
            _fluentMeshFilePath = ToFluentFilePath("meshoutput.msh", _workingDir);
            _fluentCasH5FilePath = ToFluentFilePath("project.cas.h5", outputDir);
            _exportedCasH5FilePath = ToFluentFilePath("exported.cas.h5", outputDir);
            _fluentCasGzFilePath = ToFluentFilePath("project.cas.gz", _workingDir);
            _correctedFluentCasGzFilePath = ToFluentFilePath("corrected.cas.gz", _workingDir);
        }

        /// <summary>
        /// SetUp must run first, because it loads the mesh and settings that the solve uses. Its
        /// zone builders are kept so that, after results are saved, zone names can be resolved to
        /// reference ids through the controller.
        /// </summary>
        public void Solve(SolveContext context, IFluentSolveDataInstanceManager fluentSolveDataInstanceManager, IOperationRuntime runtime)
        {
            var zoneBuilderInfos = SetUp(context);
            StartSolve(context, runtime);
            WriteCaseAndDataFiles();

            PersistZoneMappingInfo(fluentSolveDataInstanceManager, context, zoneBuilderInfos, _controller);
        }

        /// <summary>
        /// Performs the same setup as Solve but exports only the case, without solving. The zone
        /// builders are discarded because nothing is persisted afterwards.
        /// </summary>
        public void Save(SolveContext context)
        {
            SetUp(context);
            ExportCaseFile();
        }

        /// <summary>
        /// A null or empty path falls back to the default mesh path. Only the mesh conversion runs;
        /// nothing is loaded into the session. The method throws if conversion reports failure or
        /// the file was not written.
        /// </summary>
        public string WriteMesh(SolveContext context, string meshFilePath = "")
        {
            var filePath = string.IsNullOrEmpty(meshFilePath) ? _fluentMeshFilePath : meshFilePath;
            var zoneBuilderInfos = ZoneUtils.BuildZonesAndMappings(context, out _);
            if (!TryConvertMesh(context, zoneBuilderInfos, filePath) || !File.Exists(filePath))
            {
                _logger.LogError("Fluent Solve aborted due to failed fluent mesh conversion.");
                throw new InvalidOperationException("Fluent Solve aborted due to failed fluent mesh conversion.");
            }
            return filePath;
        }

        /// <summary>
        /// Unlike WriteMesh, an empty meshFilePath is not replaced by the default path, so zones
        /// are read from exactly the path given. No conversion or session loading happens here.
        /// </summary>
        public Tuple<List<EntityDto>, List<ZoneDto>> GetEntityAndZoneDtos(SolveContext context, string meshFilePath = "")
        {
            var artemisDtos = context.GetArtemisDtos();

            var zoneBuilders = ZoneUtils.BuildZonesAndMappings(context, out _);
            var fluentDtos = GenerateFluentDtos(context, zoneBuilders, artemisDtos);
            var zones = GenerateZones(zoneBuilders, meshFilePath);

            return new Tuple<List<EntityDto>, List<ZoneDto>>(fluentDtos, zones);
        }

        private List<ZoneBuilderInfo> SetUp(SolveContext context)
        {
            var artemisDtos = context.GetArtemisDtos();
            // fluentMappings is used only by SetUp, where it feeds both settings writes.
            var zoneBuilders = ZoneUtils.BuildZonesAndMappings(context, out var fluentMappings);

            // A missing file counts as a failure even when the converter reports success.
            if (!TryConvertMesh(context, zoneBuilders, _fluentMeshFilePath) || !File.Exists(_fluentMeshFilePath))
            {
                _logger.LogError("Fluent Solve aborted due to failed fluent mesh conversion.");
                throw new InvalidOperationException("Fluent Solve aborted due to failed fluent mesh conversion.");
            }

            var zones = GenerateZones(zoneBuilders, _fluentMeshFilePath);
            // The mesh has to be loaded before the settings, because this call both loads it into
            // the session and produces the sliding-interface lines that are appended to every
            // settings file.
            var interfaceInformation = PreLoadMeshToObtainUpdatedSlidingInterfaceData(context);
            var fluentDtos = GenerateFluentDtos(context, zoneBuilders, artemisDtos);

            LoadSettings(fluentDtos, zones, fluentMappings, interfaceInformation);

            // AddMonitors queries the session for surface ids, so it runs after the first settings
            // load. Its monitor data only reaches Fluent when the settings are written and loaded
            // a second time.
            if (UpdateSurfaceNamesForMonitors(context))
            {
                AddMonitors(fluentDtos, context);
                LoadSettings(fluentDtos, zones, fluentMappings, interfaceInformation);
            }

            // These steps run on the loaded case. The interface correction and the mesh
            // improvement may each export the case and read it back.
            CorrectAnyInterfaceModels(context);

            ImproveMeshIfRequired(context);

            RunRobustnessForThermal(context);

            return zoneBuilders;
        }

        private void ImproveMeshIfRequired(SolveContext context)
        {
            // Improvement happens only when all three hold: Fluent meshing is not used,
            // improvement is requested, and the session reports that the mesh needs it. The case
            // is exported and re-read before the improvement call.
            if (!context.UseFluentMeshing() && context.ImproveMesh() && _solveApi.MeshQualityStatus() == MeshQuality.MeshNeedsImprovement)
            {
                ExportCaseAndReread();
                _solveApi.ImproveMeshQuality();
            }
        }

        private void RunRobustnessForThermal(SolveContext context)
        {
            if (context.IsThermal())
            {
                _solveApi.ActivateEnergyEquationRobustness();
            }
        }

        /// <summary>
        /// For example, with numerical residual convergence and no client-defined monitors this
        /// returns false, so SetUp loads the settings only once.
        /// </summary>
        private static bool UpdateSurfaceNamesForMonitors(SolveContext context)
        {
            return !context.IsNumericalResidualConvergence() || context.HasClientDefinedMonitors();
        }

        private void StartSolve(SolveContext context, IOperationRuntime runtime)
        {
            // The events stream is started before the blocking solve so that progress events are
            // forwarded to runtime.PublishProgress while iterations run.
            var grpcClient = new EventsClient((i,d) => runtime.PublishProgress(i,d), _controller.GetFluentGrpcConnection());
            grpcClient.StartEventsStream();
            _solveApi.Solve(_workingDir, override_input: false, maxIterations:context.GetMaxIterations());
            _logger.LogInformation("Solve complete.");
        }

        private void ExportCaseAndReread()
        {
            // Deleting first removes any leftover file; File.Delete does not throw when the file
            // is absent. The temporary case is removed again after it has been read back.
            File.Delete(_fluentCasGzFilePath);
            _solveApi.ExportAsciiCasFile(_fluentCasGzFilePath);
            _solveApi.ReadCasFile(_fluentCasGzFilePath);
            File.Delete(_fluentCasGzFilePath);
        }

        private void CorrectAnyInterfaceModels(SolveContext context)
        {
            // With no thermal interface models the case is left exactly as loaded.
            if (!context.AnyThermalInterfaceModels())
            {
                return;
            }

            // Round trip: export an ASCII case, rewrite its interface-model data into a second
            // file, read that corrected file into the session, then delete both files.
            File.Delete(_fluentCasGzFilePath);
            File.Delete(_correctedFluentCasGzFilePath);
            _solveApi.ExportAsciiCasFile(_fluentCasGzFilePath);
            InterfaceModelUtils.CorrectAnyInterfaceModelDataInCasFile(context, _fluentCasGzFilePath, _correctedFluentCasGzFilePath);
            _solveApi.ReadCasFile(_correctedFluentCasGzFilePath);
            File.Delete(_fluentCasGzFilePath);
            File.Delete(_correctedFluentCasGzFilePath);
        }

        private void LoadSettings(IList<EntityDto> fluentDtos, IList<ZoneDto> zones, Dictionary<(string, string), List<string>> fluentMappings, IList<string> interfaceInformation)
        {
            // The file name is fixed, so the second load in SetUp overwrites the first file.
            var filePath = Path.Join(_workingDir, "settings.set");
            WriteSettings(fluentDtos, zones, fluentMappings, interfaceInformation, filePath);
            _solveApi.LoadSettings(filePath);
        }

        private List<string> PreLoadMeshToObtainUpdatedSlidingInterfaceData(SolveContext context)
        {
            var filePath = Path.Join(_workingDir, "MeshDefaultState.set");
            // Loading the mesh writes the default-state settings to MeshDefaultState.set. Only the
            // name-index and sliding-interface sections of that file are kept.
            _solveApi.LoadMesh(_fluentMeshFilePath, filePath , context.ConvertToPoly(), false);
            var settingContents = SettingsReader.ExtractRequestedSections(File.ReadLines(filePath),SettingsReader.NameIndex, SettingsReader.SlidingInterface);

            // For thermal interface models, coupled walls are enabled in the extracted lines for
            // each interface's region name.
            if (context.AnyThermalInterfaceModels())
            {
                var interfaceRegionNames = context.GetThermalInterfaceModels()
                    .Select(i => ZoneUtils.ToRegionInterfaceFluentName(i.RegionInterface.ToString()));

                settingContents = SettingsReader.EnableCoupledWallsForInterfaces(settingContents, interfaceRegionNames);
            }

            return settingContents;
        }

        /// <summary>
        /// A zone's type comes from the zone builders when its name matches. Otherwise the type
        /// read from the mesh file is kept; for example, a mesh zone named inlet that has no
        /// builder entry keeps the extractor's type.
        /// </summary>
        private static List<ZoneDto> GenerateZones(List<ZoneBuilderInfo> zoneBuilderInfos, string meshFilePath)
        {
            var extractor = new MeshZoneExtractor(meshFilePath, true);
            var zoneInfos = extractor.ExtractZoneInfo();
            var zoneTypes = ZoneUtils.ZoneTypes(zoneBuilderInfos);

            return zoneInfos.Select(z => new ZoneDto(z.Name)
            {
                Id = z.Id, ZoneType = GetZoneType(z.Name, zoneTypes) ?? z.Type
            }).ToList();
        }

        private List<EntityDto> GenerateFluentDtos(
            SolveContext context,
            IList<ZoneBuilderInfo> zoneBuilders,
            IList<ArtemisObjectDto> artemisDtos)
        {
            // Each Artemis DTO is mapped by its runtime type through the mapper repository, so a
            // type with no registered mapper fails here.
            var fluentDtos = artemisDtos.Select(a => _mapperRepo.Get(a.GetType()).Map(a, context)).ToList();
            fluentDtos.AddRange(FilmMaterialMapper.Map(context));
            fluentDtos.Add(SolutionControlsMapper.Map(context));
            fluentDtos.Add(PhysicsOptionsMapper.Map(context));
            fluentDtos.AddRange(ThreeDZoneMapper.Map(zoneBuilders, context));

            var materials = fluentDtos.OfType<MaterialDto>().ToList();

            // Throws when no MaterialDto came out of the mappers, because the primary material
            // below is taken from the first material in list order.
            if (materials.Count == 0)
            {
                _logger.LogError("Solve aborted due to no materials present, or none converted to fluent dto format.");
                throw new InvalidOperationException("Solve aborted due to no materials present, or none converted to fluent dto format.");
            }

            // This fixed solid material is appended only to the RpDto's material list, not added
            // to the entity list.
            var aluminum = new MaterialDto("aluminum")
            {
                State = MaterialState.Solid,
                ChemicalFormula = "al",
                Density = new List<double> { 2719 },
                SpecificHeatCp = new List<double> { 871 },
                ThermalConductivity = new List<double> { 202.4 }
            };

            var rp = new RpDto("rp")
            {
                CurrentVersion = _currentVersion,
                Materials = materials.Append(aluminum).ToList(),
                GeomDomain = "mixture",
                PrimaryMaterial = materials.First().Name,
                IsThermal = context.IsThermal(),
                TurbulenceModel = context.GetTurbulenceModel(),
                IsBuoyant = context.IsBuoyant(),
                AnyCompressibleGas = context.AnyCompressibleGas()
            };

            // AddMonitors finds this RpDto with Single, so the list must contain exactly one
            // RpDto.
            fluentDtos.Add(rp);
            fluentDtos.Add(new InteriorZone());
            return fluentDtos;
        }

        private void AddMonitors(IList<EntityDto> fluentDtos, SolveContext context)
        {
            var commandApi = new CommandApi(_controller);
            // Boundary surfaces are recreated before the query so that the id map matches the
            // surfaces currently in the session.
            commandApi.RecreateBoundarySurfaces();

            // Get an updated mapping of the region names to ids
            var queryApi = new QueryApi(_controller);
            var regionNamesToIds = ExtractRegionNamesToIdsFromQuery(queryApi);

            // Auto monitors are created once and the same list is passed to every call below, so
            // all monitor fields agree.
            var autoGeneratedMonitors = context.CreateAnyAutoMonitors().ToList();

            // inject the monitor data here
            var rpDto = fluentDtos.OfType<RpDto>().Single();
            // Mutates the RpDto in place. The change reaches Fluent only when SetUp rewrites and
            // reloads the settings.
            rpDto.HasMonitors = context.HasMonitors(autoGeneratedMonitors);
            rpDto.HasHaltingMonitors = context.HasHaltingMonitors(autoGeneratedMonitors);
            rpDto.MonitorConvergence = context.MonitorConvergence(autoGeneratedMonitors);
            rpDto.Monitors = context.Monitors(autoGeneratedMonitors, regionNamesToIds);
            rpDto.MonitorPlots = context.MonitorPlots(autoGeneratedMonitors);
        }

        /// <summary>
        /// Surface ids are turned into strings for the monitor definitions.
        /// </summary>
        private static Dictionary<string, string> ExtractRegionNamesToIdsFromQuery(IQueryApi queryApi) => queryApi.GetLocationToSurfaceIdMap()
                                                                                                                         .ToDictionary(map => map.Key, map => map.Value.ToString());

        /// <summary>
        /// Returns false without converting when either the part manager pointer or the mesh
        /// pointer is unavailable. Region interface data is written into the assembly mesh before
        /// conversion so the converter sees it.
        /// </summary>
        private bool TryConvertMesh(SolveContext context, List<ZoneBuilderInfo> zoneBuilderInfos, string fileMeshPath)
        {
            var zoneNamedSelections = ZoneUtils.ZoneNamedSelections(zoneBuilderInfos);

            if (!context.Geometry.TryGetPartManagerPointer(out var partMgrPtr))
            {
                return false;
            }
            var partMgr = AnsCommonInterop.GetComObject<JIDL.Common.Interop.DSPartMgr.IPmPartMgr>(partMgrPtr);


            if (!context.Mesh.TryGetHydraPointer(out var acmoPtr))
            {
                return false;
            }

            var acmo = AnsCommonInterop.GetComObject<JIDL.Common.Interop.HydraMesh.HydraMeshLib.ACMOAssemblyRegionMesh>(acmoPtr);

            UpdateAssemblyMeshWithRegionInterfacesInfo(acmo, context);

            return _acmo2Fluent.Convert(acmo, partMgr, zoneNamedSelections, fileMeshPath);
        }

        private static void UpdateAssemblyMeshWithRegionInterfacesInfo(JIDL.Common.Interop.AnsStdObjects.IAssemblyMesh assemblyMesh, SolveContext context)
        {
            var regionInterfaces = context.GetArtemisDtos()
                                            .OfType<RegionInterface>()
                                            .ToList();

            // With no region interfaces the mesh's existing named reference collections are left
            // untouched. Otherwise they are cleared and rebuilt from the interfaces.
            if (!regionInterfaces.Any())
            {
                return;
            }

            assemblyMesh.ClearNamedReferenceCollColl();
            var namedReferenceCollColl = assemblyMesh.NamedReferenceCollColl;

            foreach(var @interface in regionInterfaces)
            {
                AddRegionInterfaceToNamedReferenceCollColl(@interface, namedReferenceCollColl, context);
            }
        }

        /// <summary>
        /// Each interface adds three collections under one name: side one, side two, and their
        /// union. For example, faces1 {A,B} and faces2 {B,C} give a combined set of {A,B,C}, with B
        /// counted once according to the face views' equality.
        /// </summary>
        private static void AddRegionInterfaceToNamedReferenceCollColl(RegionInterface regionInterface, JIDL.Common.Interop.AnsStdObjects.IAnsNamedReferenceCollColl namedReferenceContainer, SolveContext context)
        {
            var regionInterfaceName = ZoneUtils.ToFluentName(regionInterface);

            var faces1 = context.GetTopologyLocationView(regionInterface.Location).OfType<Geometry.Data.Contracts.Views.IFaceView>().ToList();
            var faces2 = context.GetTopologyLocationView(regionInterface.Location2).OfType<Geometry.Data.Contracts.Views.IFaceView>().ToList();

            UpdateNamedReferenceColl(namedReferenceContainer, faces1, regionInterfaceName, AnsStdObjects._eNamedReferenceCollSource.REGION_INTERFACE_1);
            UpdateNamedReferenceColl(namedReferenceContainer, faces2, regionInterfaceName, AnsStdObjects._eNamedReferenceCollSource.REGION_INTERFACE_2);

            var facesHashSetCombined = new HashSet<Geometry.Data.Contracts.Views.IFaceView>(faces1);
            facesHashSetCombined.UnionWith(faces2);

            UpdateNamedReferenceColl(namedReferenceContainer, facesHashSetCombined, regionInterfaceName, AnsStdObjects._eNamedReferenceCollSource.REGION_INTERFACE_COMBINED);
        }

        private static void UpdateNamedReferenceColl(
            JIDL.Common.Interop.AnsStdObjects.IAnsNamedReferenceCollColl namedReferenceContainer,
            IEnumerable<Geometry.Data.Contracts.Views.IFaceView> faces,
            string name,
            JIDL.Common.Interop.AnsStdObjects._eNamedReferenceCollSource collSource)
        {
            // A fresh reference collection is filled with one reference per face, carrying the
            // face's geometry id and its part's id.
            var faceRefColl = AnsCommonInterop.CreateComObject<JIDL.Common.Interop.AnsCoreObjects.ANSCOREOBJECTSLib.AnsReferenceColl>();

            foreach(var faceView in faces)
            {
                var ansFaceRef = AnsCommonInterop.CreateComObject<JIDL.Common.Interop.AnsCoreObjects.ANSCOREOBJECTSLib.AnsReference>();

                ansFaceRef.GeomReferenceId = (uint)faceView.Reference.Id;
                ansFaceRef.GeomReferenceType = 2048u;
                ansFaceRef.PartId = (uint)faceView.Part.Reference.Id;

                faceRefColl.AddReference(ansFaceRef);
            }

            var namedRefColl = AnsCommonInterop.CreateComObject<JIDL.Common.Interop.AnsStdObjects.ANSSTDOBJECTSLib.AnsNamedReferenceColl>();
            // The named collection takes its content, name and source tag from the filled
            // reference collection, and is then added to the mesh's container.
            namedRefColl.InitFromAnsReferenceColl(faceRefColl, name, collSource);

            namedReferenceContainer.AddNamedReferenceColl(namedRefColl);
        }

        /// <summary>
        /// Returns null for an unknown name so the caller can fall back to the mesh file's type.
        /// </summary>
        private static string? GetZoneType(string name, IDictionary<string, string> zoneTypes)
        {
            return zoneTypes.TryGetValue(name, out var zoneType) ? zoneType : null;
        }

        /// <summary>
        /// For example, on Windows, ("project.cas.h5", "C:\out") gives C:\out\project.cas.h5, which
        /// becomes C:/out/project.cas.h5.
        /// </summary>
        private static string ToFluentFilePath(string fileName, string workingDirectory = "")
        {
            return Path.Combine(workingDirectory, fileName).Replace("\\", "/");
        }

        private void WriteCaseAndDataFiles()
        {
            // Solve saves the case together with data, whereas ExportCaseFile saves the case only.
            _saveApi.SaveCaseAndDataFiles(_fluentCasH5FilePath);
            _logger.LogInformation($"Saved Fluent instance with results to {_fluentCasH5FilePath}");
        }

        private void ExportCaseFile()
        {
            _saveApi.SaveCaseFile(_exportedCasH5FilePath);
            _logger.LogInformation($"Saved Fluent instance to {_exportedCasH5FilePath}");
        }

        private static void WriteSettings(
            IList<EntityDto> entities,
            IList<ZoneDto> zones,
            Dictionary<(string, string), List<string>> fluentMappings,
            IList<string> interfaceInformation,
            string settingsFile)
        {
            // The generated scheme lines come first, then the interface lines from the mesh
            // preload. The whole file is overwritten on each call.
            var settingsContent = entities.ToCompleteScheme(zones, fluentMappings).ToList();
            settingsContent.AddRange(interfaceInformation);
            File.WriteAllLines(settingsFile, settingsContent);
        }

        private static void PersistZoneMappingInfo(
            IFluentSolveDataInstanceManager fluentSolveDataInstanceManager,
            SolveContext context,
            List<ZoneBuilderInfo> zoneBuilderInfos,
            IControllerApi controllerApi)
        {
            // Runs after the solve so that the zone names can be resolved to reference ids through
            // the live controller. The result is registered under the context's output directory.
            var zoneNameToRefIds = ZoneUtils.GetZoneNameToRefIds(context, zoneBuilderInfos, controllerApi);
            fluentSolveDataInstanceManager.Register(context.OutputDirectory, zoneNameToRefIds, null);
        }
    }
}
