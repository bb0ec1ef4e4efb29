/*
 * Tests the conversion that turns body data, part data and named selections into a mesh file, and
 * the reader that lists the zones such a file declares. Each test instance gets its own temporary
 * directory, and the constructor writes the input files into it. Dispose deletes the whole
 * directory, so tests never share files. Conversion is checked through all three Convert overloads
 * and through its failure cases, where it must return false, write nothing and log at least one
 * message. The last test builds a text mesh and a binary mesh from the same zone headers and
 * requires identical zone lists from both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Melmedex.Artemis.Proxy.Fluent.DtoMapping;
using Melmedex.JIDL.Common.Interop.DSPartMgr.DSPARTMGRLib;
using Melmedex.JIDL.Common.Interop.HydraMesh.HydraMeshLib;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Melmedex.Artemis.Proxy.Fluent.Tests
{
    public sealed class MeshTests : IDisposable
    {
        /// <summary>
        /// A new GUID folder for each instance keeps test instances and repeated runs from reading
        /// each other's files.
        /// </summary>
        private readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "fluent-mesh-tests", Guid.NewGuid().ToString("N"))).FullName;
        private readonly List<string> _logged = new List<string>();
        private readonly Acmo2Fluent _converter;
        /// <summary>
        /// The body selection holds body 1, while "walls" takes faces 101 and 103 of body 1 and
        /// face 201 of body 2, so one selection spans both bodies.
        /// </summary>
        private readonly Dictionary<string, List<uint>> _selections = new Dictionary<string, List<uint>> { ["fluid-body"] = new List<uint> { 1 }, ["walls"] = new List<uint> { 101, 103, 201 } };

        public MeshTests()
        {
            _converter = new Acmo2Fluent(new RecordingLogger(_logged));
            // These files match PartManager and the mesh built in the first test: bodies 1 and 2
            // with 1000 and 500 elements, and faces 101–103 and 201–202. bad.pmdb gives a body id
            // that is not a number, and other.pmdb names body 3, which good.acmo lacks.
            File.WriteAllText(In("good.acmo"), "acmo-stand-in 1\nbody 1 1000\nbody 2 500\n");
            File.WriteAllText(In("good.pmdb"), "pmdb-stand-in 1\nbody 1 101 102 103\nbody 2 201 202\n");
            File.WriteAllText(In("bad.pmdb"), "pmdb-stand-in 1\nbody one 101\n");
            File.WriteAllText(In("other.pmdb"), "pmdb-stand-in 1\nbody 3 301\n");
        }

        public void Dispose() => Directory.Delete(_root, true);

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(2)]
        public void ConvertWritesZonesOfNamedSelections(int overload)
        {
            var mesh = new ACMOAssemblyRegionMesh();
            mesh.AddBody(1, 1000);
            mesh.AddBody(2, 500);
            // Overload 0 reads both inputs from files, 1 pairs the file with an in-memory part
            // manager, and 2 passes both in memory; all three must yield the same zones.
            Assert.True(overload switch
            {
                0 => _converter.Convert(In("good.acmo"), In("good.pmdb"), _selections, Output),
                1 => _converter.Convert(In("good.acmo"), PartManager(), _selections, Output),
                _ => _converter.Convert(mesh, PartManager(), _selections, Output)
            });
            var zones = new MeshZoneExtractor(Output, true).ExtractZoneInfo();
            // The expected order and types follow the selections: the body selection becomes a
            // fluid zone and the face selection a wall zone.
            Assert.Equal(new[] { ("fluid-body", "fluid"), ("walls", "wall") }, zones.Select(z => (z.Name, z.Type)));
            Assert.Contains("body 2 elements 500", File.ReadAllText(Output));
        }

        [Theory]
        [InlineData("missing.acmo", "good.pmdb")]
        [InlineData("missing.acmo", null)]
        [InlineData("good.acmo", "missing.pmdb")]
        [InlineData("good.acmo", "bad.pmdb")]
        [InlineData("good.acmo", "other.pmdb")]
        public void ConvertFailsOnMissingOrMismatchedInput(string acmo, string pmdb)
        {
            // A null pmdb sends the missing-acmo case through the part-manager overload, so that
            // path is checked as well as the file path.
            Assert.False(pmdb == null
                ? _converter.Convert(In(acmo), PartManager(), _selections, Output)
                : _converter.Convert(In(acmo), In(pmdb), _selections, Output));
            // A failed conversion must leave no partial output and must report the reason through
            // the logger.
            Assert.False(File.Exists(Output));
            Assert.NotEmpty(_logged);
        }

        [Fact]
        public void BinaryMeshGivesZonesOfTextTwin()
        {
            var headers = new[] { "(45 (1 fluid fluid-body)())", "(45 (2 wall walls)())", "(45 (7 interface if_side1)())" };
            // The binary file places these bytes inside every section body and after the last
            // header, so the test passes only if the reader gets past them and still finds each
            // header.
            var raw = Encoding.Latin1.GetString(new byte[] { 0, 1, 0, 255, 13, 10, 40, 0, 195, 0 });
            // Join places a (13 ...) section between each pair of headers, so the text file holds
            // three headers and two sections.
            File.WriteAllText(In("text.msh"), "(0 \"grid\")\n" + string.Join("\n(13 (2 1 3 3 0)(1 2 3))\n", headers) + "\n");
            // Each header is preceded by a (2013 ...) section and a CRLF, and the file ends in raw
            // bytes rather than a header.
            File.WriteAllBytes(In("binary.msh"), Encoding.Latin1.GetBytes(string.Concat(headers.Select(h => $"(2013 (2 1 3 3 0)({raw}))\r\n{h}\n")) + raw));

            // The second argument is true for the text file and false for the binary one.
            var text = new MeshZoneExtractor(In("text.msh"), true).ExtractZoneInfo().Select(z => (z.Id, z.Name, z.Type)).ToList();
            Assert.Equal(3, text.Count);
            Assert.Equal(text, new MeshZoneExtractor(In("binary.msh"), false).ExtractZoneInfo().Select(z => (z.Id, z.Name, z.Type)));
        }

        /// <summary>
        /// Builds a new part manager on each call, with Initialize before any AddBody, holding the
        /// same bodies and faces as good.pmdb.
        /// </summary>
        private static DSPartMgr PartManager()
        {
            var partManager = new DSPartMgr();
            partManager.Initialize();
            partManager.AddBody(1, new uint[] { 101, 102, 103 });
            partManager.AddBody(2, new uint[] { 201, 202 });
            return partManager;
        }

        private string Output => In("out.msh");

        private string In(string name) => Path.Combine(_root, name);

        /// <summary>
        /// Stores each formatted message in the shared list at every level; scopes are not
        /// supported, so BeginScope returns null.
        /// </summary>
        private sealed class RecordingLogger : ILogger<Acmo2Fluent>
        {
            private readonly List<string> _messages;

            public RecordingLogger(List<string> messages) => _messages = messages;

            public IDisposable BeginScope<TState>(TState state) => null;

            public bool IsEnabled(LogLevel logLevel) => true;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                _messages.Add(formatter(state, exception));
            }
        }
    }
}
