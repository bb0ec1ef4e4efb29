/*
 * Builds the physics-options DTO from the solve context's simulation by reading its gravity,
 * compressibility and reference-value settings and converting each quantity with ToSI.
 * Compressibility and reference temperature are always copied, while the gravity and buoyancy
 * fields are filled only when the matching settings exist.
 */
using Melmedex.Artemis.Proxy.Fluent.Utils;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Settings.Fluid;
using Melmedex.Artemis.Data.Contracts.Views;
using Melmedex.Study.Fluent.Service.Datamodel;


namespace Melmedex.Artemis.Proxy.Fluent.DtoMapping
{
    /// <summary>
    /// Fluent physics options mapper.
    /// </summary>
    public class PhysicsOptionsMapper
    {
        /// <summary>
        /// Maps from IDM fields to Fluent physics options.
        /// </summary>
        /// <param name="context">Solve context.</param>
        /// <returns>The physics options dto.</returns>
        public static PhysicsOptionsDto Map(SolveContext context)
        {
            var physicsOptionsDto = new PhysicsOptionsDto("physics-options");

            var simulation = context.Simulation;

            GravitySettings gravitySettings = simulation.GetSetting<GravitySettings>().Definition;
            CompressibilitySettings compressibilitySettings = simulation.GetSetting<CompressibilitySettings>().Definition;
            ReferenceValueSettings referenceValueSettings = simulation.GetSetting<ReferenceValueSettings>().Definition;

            physicsOptionsDto.IsCompressibleGas = compressibilitySettings.IsCompressible;
            physicsOptionsDto.OperatingPressure = compressibilitySettings.OperatingPressure.ToSI();
            physicsOptionsDto.ReferenceTemperature = referenceValueSettings.ReferenceTemperature.ToSI();

            // With no gravity vector the method returns here, so IncludeGravity, the three
            // components and the buoyancy fields keep the DTO's defaults.
            if (gravitySettings.Gravity is null)
            {
                return physicsOptionsDto;
            }

            physicsOptionsDto.IncludeGravity = true;
            physicsOptionsDto.XComponent = gravitySettings.Gravity.X.ToSI();
            physicsOptionsDto.YComponent = gravitySettings.Gravity.Y.ToSI();
            physicsOptionsDto.ZComponent = gravitySettings.Gravity.Z.ToSI();

            // Buoyancy is read only after gravity is known to be present, so buoyancy settings
            // alongside a null gravity are never reached.
            if (gravitySettings.BuoyancySettings is not null)
            {
                physicsOptionsDto.IncludeBuoyancy = true;
                physicsOptionsDto.OperatingTemperature = gravitySettings.BuoyancySettings.OperatingTemperature.ToSI();
            }

            return physicsOptionsDto;
        }
    }
}
