/*
 * Resolves where the Fluent solver executable lives and fills FluentOptions with that path and the
 * gRPC connection version when the options are configured. Settings bound from the
 * Fluids:Solvers:Fluent section give the directory and per-OS relative paths, and ANSYSINSTALL
 * serves as the fallback base directory.
 */
using System;

using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;

namespace Melmedex.Artemis.Proxy.Fluent
{
    internal class AddFluentConfig : IConfigureOptions<FluentOptions>
    {
        private IConfiguration _configuration;

        public AddFluentConfig(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public void Configure(FluentOptions options)
        {
            var melmedexInstall = _configuration["ANSYSINSTALL"];
            var solverSection = new FluentConfiguration();
            _configuration.Bind("Fluids:Solvers:Fluent", solverSection);

            // ANSYSINSTALL matters only when no directory is configured, and with neither set,
            // configuring the options throws. For ANSYSINSTALL "/opt/x" the directory becomes
            // "/opt/x/fluent".
            if (string.IsNullOrEmpty(solverSection.FluentDir))
            {
                if (String.IsNullOrEmpty(melmedexInstall))
                {
                    throw new ArgumentException("Did not find ANSYSINSTALL in configuration.");
                }
                solverSection.FluentDir = System.IO.Path.Combine(melmedexInstall, "fluent");
            }

            // Windows uses the Win64 path and every other OS uses the Linux one; if the chosen
            // path is null, Path.Combine below throws.
            var pathString = System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows) ? solverSection.Win64RelativePath : solverSection.LinuxRelativePath;

            var solverPath = System.IO.Path.Combine(solverSection.FluentDir, pathString);

            options.SolverPath = solverPath;
            options.GrpcConnectionVersion = solverSection.GrpcConnectionVersion;
        }
    }

    public class FluentConfiguration
    {
        public const string ID = "Fluent";
        public string FluentDir { get; set; }
        public string Win64RelativePath { get; set; }
        public string LinuxRelativePath { get; set; }

        public string GrpcConnectionVersion { get; set; }
    }

    public sealed class FluentOptions
    {
        public string SolverPath { get; set; }

        public string GrpcConnectionVersion { get; set; }
    }
}
