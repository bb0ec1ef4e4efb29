/*
 * Builds a solver material DTO from a material assignment. The material definition is fetched from
 * the simulation by id, and the property set for the assignment's state is chosen. Properties are
 * then copied according to the context's compressible and thermal flags and whether gravity
 * carries buoyancy settings. Density is resolved after the compressible and buoyancy flags are
 * set, because it reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Melmedex.Artemis.Data.Contracts.Views;
using Melmedex.Artemis.Proxy.Fluent.Utils;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Enums;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Materials.Properties.Definition;
using Melmedex.Artemis.Simulation.Contracts.Data.Settings.Fluid;
using Melmedex.Study.Fluent.Service.Datamodel;

using MaterialState = Melmedex.Artemis.Simulation.Contracts.Data.Enums.MaterialState;

namespace Melmedex.Artemis.Proxy.Fluent.DtoMapping
{
   public class MaterialMapper : BaseMapper<MaterialAssignment>
   {
      /// <inheritdoc />
      public override EntityDto Map(MaterialAssignment input, SolveContext context)
      {
         return MapImpl(input, context);
      }

      private static EntityDto MapImpl(MaterialAssignment assignment, SolveContext context)
      {
         MaterialDefinition material = context.Simulation.GetAuxiliaryDefintion<MaterialDefinition>(assignment.MaterialId).Definition;
         GravitySettings gravitySettings = context.Simulation.GetSetting<GravitySettings>().Definition;

         var materialDto = new MaterialDto(assignment.ToFluentName());

         // Any state other than the three throws InvalidOperationException. ToList materialises
         // the set once for the several OfType lookups below.
         IList<MaterialPropertySet> properties = assignment.State switch
         {
            MaterialState.Solid => material.SolidProperties.ToList(),
            MaterialState.Liquid => material.LiquidProperties.ToList(),
            MaterialState.Gaseous => material.GasProperties.ToList(),
            _                  => throw new InvalidOperationException()
         };

         // Liquid and gaseous both become Fluid and need exactly one viscosity property; Single
         // throws if there is none or more than one.
         switch (assignment.State)
         {
            case MaterialState.Solid:
               materialDto.State = Melmedex.Study.Fluent.Service.Datamodel.MaterialState.Solid;
               break;
            case MaterialState.Liquid:
            case MaterialState.Gaseous:
               materialDto.State = Melmedex.Study.Fluent.Service.Datamodel.MaterialState.Fluid;
               materialDto.IsFluid = true;
               materialDto.Viscosity = properties.OfType<MaterialViscosity>().Single().Viscosity.ToSingleValueOrTable();
               break;
         }

         if (context.IsCompressible() && assignment.State == MaterialState.Gaseous)
         {
            materialDto.IsCompressibleGas = true;
            // The SI molar mass is multiplied by 1000, so 0.029 becomes 29. Compressible gas also
            // needs exactly one molar-mass property.
            materialDto.MolarMass = properties.OfType<MaterialMolarMass>().Single().MolarMass.ToSI() * 1000;
         }

         // Any non-solid state becomes buoyant when gravity settings carry buoyancy settings, and
         // it then requires exactly one thermal expansion coefficient.
         if (gravitySettings.BuoyancySettings != null && assignment.State != MaterialState.Solid)
         {
            materialDto.IsBuoyant = true;
            materialDto.ThermalExpansivity = properties.OfType<MaterialIsotropicThermalExpansionCoefficient>().Single().ThermalExpansionCoefficient.ToSI();
         }

         // Must come after the compressible and buoyancy flags above, since density handling
         // branches on them.
         HandleMaterialDensity(materialDto, properties);

         // Non-thermal runs store a single 0 instead, so no heat-capacity property is looked up at
         // all.
         if (context.IsThermal())
         {
            materialDto.SpecificHeatCp = properties.OfType<MaterialSpecificHeatConstantPressure>().Single().SpecificHeat.ToSingleValueOrTable();
         }
         else
         {
            materialDto.SpecificHeatCp = new List<double> { 0 };
         }

         // As with heat capacity, conductivity is only read from the properties in thermal runs
         // and is otherwise a single 0.
         if (context.IsThermal())
         {
            materialDto.ThermalConductivity = properties.OfType<MaterialIsotropicThermalConductivity>().Single().IsotropicThermalConductivity.ToSingleValueOrTable();
         }
         else
         {
            materialDto.ThermalConductivity = new List<double> { 0 };
         }

         return materialDto;
      }

      private static void HandleMaterialDensity(MaterialDto materialDto, IList<MaterialPropertySet> stateProperties)
      {
         // A compressible gas gets no density value at all, and no density property is required.
         if (materialDto.IsCompressibleGas)
         {
            return;
         }

         double[] density = stateProperties.OfType<MaterialDensity>().Single().Density.ToSingleValueOrTable();

         if (materialDto.IsBuoyant)
         {
            if(materialDto.State.Equals(Study.Fluent.Service.Datamodel.MaterialState.Fluid))
            {

              // A buoyant fluid stores a scalar BuoyancyDensity and leaves Density unset. Single
              // throws if the density is a table with more than one value.
              materialDto.BuoyancyDensity = density.Single();
            }
            else
            {
              materialDto.Density = new List<double> { density.Single() };
            }

         }
         else
         {
            // Without buoyancy, the full value-or-table array is kept as Density.
            materialDto.Density = density;
         }
      }
   }
}
