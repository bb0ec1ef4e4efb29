// Stand-in for the solver client's API contracts: the controller of one solver instance and the
// solve, persistence and query services that talk to it.
using System.Collections.Generic;
using Melmedex.Study.Fluent.Service.Grpc;

namespace Melmedex.Study.Fluent.Service.Interface
{
    public enum MeshQuality
    {
        Good,
        MeshNeedsImprovement
    }

    public interface IControllerApi
    {
        FluentGrpcConnection GetFluentGrpcConnection();
    }

    public interface ISolveApi
    {
        void LoadMesh(string meshPath, string dumpPath, bool convertToPoly, bool keepSettings);
        void LoadSettings(string path);
        void ExportAsciiCasFile(string path);
        void ReadCasFile(string path);
        MeshQuality MeshQualityStatus();
        void ImproveMeshQuality();
        void ActivateEnergyEquationRobustness();
        void Solve(string workingDir, bool override_input, int maxIterations);
    }

    public interface IPersistenceApi
    {
        void SaveCaseFile(string path);
        void SaveCaseAndDataFiles(string path);
    }

    public interface IQueryApi
    {
        Dictionary<string, int> GetLocationToSurfaceIdMap();
        Dictionary<string, int> GetZoneNameToZoneId();
    }
}
