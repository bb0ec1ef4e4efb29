/*
 * Turns a Flow boundary condition into a solver inlet or outlet DTO. Map dispatches on the flow
 * direction, and ToInletDto or ToOutletDto picks the DTO type and its value from the flow
 * specification. When the context is thermal, the flow's temperature is looked up among the
 * conditions of its physics region. It is then written into the field that matches the chosen
 * inlet or outlet type. The temperature step must run after the type is set, because it switches
 * on that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Melmedex.Artemis.Proxy.Fluent.Utils;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.Thermal;
using Melmedex.Study.Fluent.Service.Datamodel;

using static Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.Flow.FlowDirectionType;
using static Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.Flow.FlowSpecificationType;
using static Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions.Flow.InFlowSpecificationType;

#nullable enable

namespace Melmedex.Artemis.Proxy.Fluent.DtoMapping
{
   /// <summary>
   /// Maps <see cref="Flow"/> to <see cref="EntityDto"/>.
   /// </summary>
   public class FlowMapper : BaseMapper<Flow>
   {
      /// <inheritdoc/>
      public override EntityDto Map(Flow input, SolveContext context)
      {
         // MapImpl yields null for a direction that is neither In nor Out, and that null becomes
         // NotSupportedException here.
         return MapImpl(input, context) ?? throw new NotSupportedException();
      }

      private EntityDto MapImpl(Flow flow, SolveContext context)
      {
         switch (flow.FlowDirection)
         {
            case In inletSpec:
               return MapInlet(flow, inletSpec, context);
            case Out outletSpec:
               return MapOutlet(flow, outletSpec, context);
         }

         return null!;
      }

      private static InletDto MapInlet(Flow flow, In inletSpec, SolveContext context)
      {
         InletDto inletDto = ToInletDto(flow, inletSpec, context);

         // The thermal flag is stored on the DTO and then drives whether any temperature is
         // written.
         inletDto.IsThermal = context.IsThermal();

         if (inletDto.IsThermal)
         {
            WriteInletTemperature(inletDto, flow, context);
         }

         return inletDto;
      }

      private static OutletDto MapOutlet(Flow flow, Out outletSpec, SolveContext context)
      {
         OutletDto outletDto = ToOutletDto(flow, outletSpec);

         outletDto.IsThermal = context.IsThermal();

         if (outletDto.IsThermal)
         {
            WriteOutletTemperature(outletDto, flow, context);
         }

         return outletDto;
      }

      private static InletDto ToInletDto(Flow flow, In inletSpec, SolveContext context)
      {
         var inletDto = new InletDto(flow.ToFluentName());

         // A specification matching none of these cases leaves InletType unassigned here and
         // copies no value.
         switch (inletSpec.FlowSpecification)
         {
            case MassFlow mdot:
               inletDto.InletType = InletType.MassFlow;
               inletDto.MassFlowRate = mdot.MassFlowRate.ToSingleValueOrTable();
               break;

            case NormalSpeed speedNorm:
               inletDto.InletType = InletType.Velocity;
               inletDto.NormalSpeed = speedNorm.NormalSpeedValue.ToSingleValueOrTable();
               break;

            case Pressure pressureSpec:
               inletDto.InletType = InletType.Pressure;

               inletDto.TotalPressure = pressureSpec.PressureValue.ToSingleValueOrTable();

               HandleFanData(pressureSpec, inletDto);
               break;

            case SwirlComponents swirlSpec:
               inletDto.InletType = InletType.PressureAnglesTemperature;

               WriteSwirlData(swirlSpec, inletDto, flow, context);
               break;
         }

         return inletDto;
      }

      /// <summary>
      /// Takes the DTO as dynamic so the same code serves both InletDto and OutletDto. IncludeFan
      /// and FanPressureRise are therefore resolved at run time, and nothing is written unless the
      /// fan pressure is included.
      /// </summary>
      private static void HandleFanData(Flow.FlowSpecificationType.Pressure pressureSpec, dynamic fluentDto)
      {
         if (pressureSpec.IncludeFanPressure())
         {
            fluentDto.IncludeFan = true;
            fluentDto.FanPressureRise = pressureSpec.FanPressureRise.ToSingleValueOrTable();
         }
      }

      private static void WriteInletTemperature(InletDto inletDto, Flow flow, SolveContext context)
      {
         double[] temperature = GetFlowTemperature(flow, context);

         // Velocity and swirl inlets take a static Temperature, while pressure and mass-flow
         // inlets take a TotalTemperature. Any other type gets no temperature.
         switch (inletDto.InletType)
         {
            case InletType.Velocity:
            case InletType.PressureAnglesTemperature:
               inletDto.Temperature = temperature;
               break;

            case InletType.Pressure:
            case InletType.MassFlow:
               inletDto.TotalTemperature = temperature;
               break;
         }
      }

      private static double[] GetFlowTemperature(Flow flow, SolveContext context)
      {
         // Finds the one FlowThermalSpecification in the flow's physics region whose
         // FluidCondition is this flow's id. Single throws InvalidOperationException if there is
         // none or more than one.
         FlowThermalSpecification flowThermal = context.Simulation
            .PhysicsRegions[flow.PhysicsRegion]
            .PhysicsConditions
            .Select(kvp => kvp.Value.BaseDefinition)
            .OfType<FlowThermalSpecification>()
            .Single(t => t.FluidCondition == flow.ObjectId);

         return flowThermal.Temperature.ToSingleValueOrTable();
      }

      private static void WriteSwirlData(Flow.InFlowSpecificationType.SwirlComponents swirlSpec, InletDto fluentDto, Flow flow, SolveContext context)
      {
         fluentDto.AngularSpeed = swirlSpec.AngularSpeed.ToSI();
         fluentDto.AxialSpeed = swirlSpec.AxialSpeed.ToSI();
         // Swirl is specified only by angular and axial speed, so the radial and tangential
         // components are set to zero.
         fluentDto.RadialSpeed = 0;
         fluentDto.TangentialSpeed = 0;

         // The swirl's local coordinate system is the Z axis and origin of the flow's reference
         // frame, copied component by component.
         var axis = context.GetZAxisOfReferenceFrame(flow.ReferenceFrame);
         var origin = context.GetOriginOfReferenceFrame(flow.ReferenceFrame);

         fluentDto.LocalCoordAxisX = axis.X;
         fluentDto.LocalCoordAxisY = axis.Y;
         fluentDto.LocalCoordAxisZ = axis.Z;
         fluentDto.LocalCoordOriginX = origin.X;
         fluentDto.LocalCoordOriginY = origin.Y;
         fluentDto.LocalCoordOriginZ = origin.Z;
      }

      private static void WriteOutletTemperature(OutletDto outletDto, Flow flow, SolveContext context)
      {
         // Pressure outlets take Temperature and velocity outlets take
         // OutletNormalSpeedTemperature. Mass-flow outlets receive no temperature.
         switch (outletDto.OutletType)
         {
            case OutletType.Pressure:
               outletDto.Temperature = GetFlowTemperature(flow, context);
               break;

            case OutletType.Velocity:
               outletDto.OutletNormalSpeedTemperature = GetFlowTemperature(flow, context);
               break;
         }
      }

      private static OutletDto ToOutletDto(Flow flow, Out outletSpec)
      {
         var outletDto = new OutletDto(flow.ToFluentName());

         switch (outletSpec.FlowSpecification)
         {
            case MassFlow mdot:
               outletDto.OutletType = OutletType.MassFlow;
               outletDto.MassFlowRate = mdot.MassFlowRate.ToSingleValueOrTable();
               break;

            case NormalSpeed normSpeedSpec:
               outletDto.OutletType = OutletType.Velocity;
               // Unlike the inlet, the outlet normal speed is sign-flipped before it is stored.
               outletDto.NormalSpeed = HandleOutletNormalSpeedTableData(normSpeedSpec);
               break;

            case Pressure pressureSpec:
               outletDto.OutletType = OutletType.Pressure;
               // Outlets put PressureValue into StaticPressure, where inlets put the same value
               // into TotalPressure.
               outletDto.StaticPressure = pressureSpec.PressureValue.ToSingleValueOrTable();
               HandleFanData(pressureSpec, outletDto);

               break;
         }

         return outletDto;
      }

      private static List<double> HandleOutletNormalSpeedTableData(NormalSpeed normalSpeedSpec)
      {
         // Swap sign
         List<double> doubleList = normalSpeedSpec.NormalSpeedValue.ToSingleValueOrTable().ToList();

         // A single value is just negated, so [3] becomes [-3]. Otherwise the list is treated as
         // flat pairs, and only the odd-indexed entries change sign, so [0, 2, 1, 3] becomes [0,
         // -2, 1, -3]. An empty list skips the loop and is returned empty.
         if (doubleList.Count == 1)
         {
            doubleList[0] *= -1;
         }
         else
         {
            for (int idx = 1; idx < doubleList.Count; idx += 2)
            {
               doubleList[idx] *= -1;
            }
         }

         return doubleList;
      }
   }
}
