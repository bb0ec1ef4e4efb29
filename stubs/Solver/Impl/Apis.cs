// Stand-in for the solver client's service implementations: each forwards to the solver instance
// behind the controller it is made with.
using System.Collections.Generic;
using Melmedex.Study.Fluent.Service.Interface;

namespace Melmedex.Study.Fluent.Service.Impl
{
    public class SolveApi : ISolveApi
    {
        private readonly SolverController _solver;

        public SolveApi(IControllerApi controller)
        {
            _solver = controller.GetFluentGrpcConnection().Solver;
        }

        public void LoadMesh(string meshPath, string dumpPath, bool convertToPoly, bool keepSettings)
        {
            _solver.LoadMesh(meshPath, dumpPath, convertToPoly, keepSettings);
        }

        public void LoadSettings(string path)
        {
            _solver.LoadSettings(path);
        }

        public void ExportAsciiCasFile(string path)
        {
            _solver.ExportAsciiCasFile(path);
        }

        public void ReadCasFile(string path)
        {
            _solver.ReadCasFile(path);
        }

        public MeshQuality MeshQualityStatus()
        {
            // Quality is not measured in this stub: the answer is Good only after
            // ImproveMeshQuality has run since the last mesh load, or when the case last read
            // records the mesh as improved, whereas a real quality check looks at the mesh itself.
            return _solver.MeshImproved ? MeshQuality.Good : MeshQuality.MeshNeedsImprovement;
        }

        public void ImproveMeshQuality()
        {
            _solver.ImproveMeshQuality();
        }

        public void ActivateEnergyEquationRobustness()
        {
            _solver.ActivateEnergyEquationRobustness();
        }

        public void Solve(string workingDir, bool override_input, int maxIterations)
        {
            _solver.Solve(workingDir, override_input, maxIterations);
        }
    }

    public class PersistenceApi : IPersistenceApi
    {
        private readonly SolverController _solver;

        public PersistenceApi(IControllerApi controller)
        {
            _solver = controller.GetFluentGrpcConnection().Solver;
        }

        public void SaveCaseFile(string path)
        {
            _solver.SaveCase(path, false);
        }

        public void SaveCaseAndDataFiles(string path)
        {
            _solver.SaveCase(path, true);
        }
    }

    public class CommandApi
    {
        private readonly SolverController _solver;

        public CommandApi(IControllerApi controller)
        {
            _solver = controller.GetFluentGrpcConnection().Solver;
        }

        public void RecreateBoundarySurfaces()
        {
            _solver.RecreateBoundarySurfaces();
        }
    }

    public class QueryApi : IQueryApi
    {
        private readonly SolverController _solver;

        public QueryApi(IControllerApi controller)
        {
            _solver = controller.GetFluentGrpcConnection().Solver;
        }

        public Dictionary<string, int> GetLocationToSurfaceIdMap()
        {
            return _solver.SurfaceIds();
        }

        public Dictionary<string, int> GetZoneNameToZoneId()
        {
            return _solver.ZoneIds();
        }
    }
}
