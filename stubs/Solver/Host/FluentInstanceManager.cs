// Stand-in for the host's solver instance manager: lends one new solver instance per request,
// with its own output and working directories, and takes it back when the loan is disposed.
using System;
using System.IO;
using System.Threading;
using Melmedex.Artemis.Module.Contracts.Instances;
using Melmedex.Study.Fluent.Service.Impl;
using Melmedex.Study.Fluent.Service.Interface;

namespace Melmedex.Artemis.Common.FluentInstance.Instance
{
    public interface IFluentInstance
    {
        int CurrentVersion();
        IControllerApi GetControllerApi();
        string GetOutputDirectory();
        string GetWorkingDirectory();
    }

    public interface IFluentInstanceManager
    {
        BorrowedInstance<IFluentInstance> CreateInstance(string outputDirectory, int numberOfProcesses);
    }

    public class FluentInstance : IFluentInstance
    {
        private readonly int _version;
        private readonly string _outputDirectory;
        private readonly string _workingDirectory;

        public FluentInstance(int version, SolverController solver, string outputDirectory, string workingDirectory)
        {
            _version = version;
            Solver = solver;
            _outputDirectory = outputDirectory;
            _workingDirectory = workingDirectory;
        }

        public SolverController Solver { get; }

        public int CurrentVersion()
        {
            return _version;
        }

        public IControllerApi GetControllerApi()
        {
            return Solver;
        }

        public string GetOutputDirectory()
        {
            return _outputDirectory;
        }

        public string GetWorkingDirectory()
        {
            return _workingDirectory;
        }
    }

    public class FluentInstanceManager : IFluentInstanceManager
    {
        private readonly int _version;
        private int _created;

        public FluentInstanceManager(int version = 1)
        {
            _version = version;
        }

        // The instance's directories are "<outputDirectory>/fluent-instance-<n>/output" and
        // ".../working", made here.
        public BorrowedInstance<IFluentInstance> CreateInstance(string outputDirectory, int numberOfProcesses)
        {
            if (numberOfProcesses < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(numberOfProcesses), numberOfProcesses, "A solver instance needs at least one process.");
            }

            var number = Interlocked.Increment(ref _created);
            var root = Path.Combine(outputDirectory, $"fluent-instance-{number}");
            var output = Directory.CreateDirectory(Path.Combine(root, "output")).FullName;
            var working = Directory.CreateDirectory(Path.Combine(root, "working")).FullName;

            var instance = new FluentInstance(_version, new SolverController(numberOfProcesses), output, working);
            return new BorrowedInstance<IFluentInstance>(instance, GiveBack);
        }

        private void GiveBack(IFluentInstance instance)
        {
            ((FluentInstance)instance).Solver.Close();
        }
    }
}
