/*
 * Builds boundary monitors for flow conditions, each set to halt the run once its watched quantity
 * meets the convergence target. BoundaryMonitorsCreatable reports whether any physics condition is
 * a Flow. MakeMonitors then reads the engineering convergence criteria and expands each Flow
 * through MakeFlowMonitors. That method branches first on flow direction (In or Out) and then on
 * the flow specification (mass flow, normal speed or pressure), and each branch picks two
 * quantities to watch. MakeFlowMonitor fills in the fields all these monitors share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melmedex.Artemis.Contracts.Data.Objects;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric;
using Melmedex.Artemis.Simulation.Contracts.Data.Core.Numeric.Values;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;

namespace Melmedex.Artemis.Proxy.Fluent.Utils
{
    /// <summary>
    /// Class to identify sets of Boundary Monitors to create.
    /// </summary>
  internal class MonitorsForInletOutlet : IBoundaryMonitorCreationScenario
  {
    public bool BoundaryMonitorsCreatable(SolveContext context)
    {
      // Uses a type test, so types derived from Flow count as well; conditions of other types
      // never lead to monitors here.
      return context.GetPhysicsConditionDtos().Any(b => b is Flow);
    }

    public System.Collections.Generic.IEnumerable<BoundaryMonitor> MakeMonitors(SolveContext context)
    {
      return MakeBoundaryMonitorsForFlowSpec(context);
    }

    private static IEnumerable<BoundaryMonitor> MakeBoundaryMonitorsForFlowSpec(SolveContext context)
    {
      // Read once per call and shared by every monitor built, so all flow monitors halt on the
      // same target.
      double convCrit = context.GetEngineeringConvergenceCriteria();
      // The query is lazy, so each enumeration of the result runs MakeFlowMonitors again and
      // yields new monitors with new Guids. The as-cast cannot give null because of the preceding
      // Where.
      return context.GetPhysicsConditionDtos().Where(b => b is Flow)
          .SelectMany
          (
           s => MakeFlowMonitors(s as Flow, convCrit)
            );
    }

    private static BoundaryMonitor MakeFlowMonitor(Flow f, BoundaryMonitor.MonitoredVariableType variable, double convergenceCriteria)
    {
      BoundaryMonitor monitor = new BoundaryMonitor();
      monitor.ObjectId = Guid.NewGuid();
      monitor.PhysicsRegion = f.PhysicsRegion;
      monitor.FluidCondition = f.ObjectId;
      monitor.MonitorOperation = new BoundaryMonitor.MonitorType.Halt
      {
        ConvergenceTarget = new ValueAndUnit()
        {
          Value = convergenceCriteria
        }
      };
      // The watched variable is the only field that differs between the monitors made for one
      // flow.
      monitor.MonitorVariable = variable;
      // The location is the boundary itself; no point or other location is set.
      monitor.SpecializeMonitorLocation = new BoundaryMonitor.SpecifyLocation.MonitorBoundary();
      // The name holds only the variable, so monitors for different flows with the same variable
      // share a name, e.g. two mass-flow outlets both give "AutoMassFlowRate".
      monitor.Name = "Auto" + variable.ToString();
      return monitor;
    }

    private static IEnumerable<BoundaryMonitor> MakeFlowMonitors(Flow flow, double convergenceCriteria)
    {
      // A direction other than In or Out gives an empty list rather than an error, so that flow
      // contributes nothing to SelectMany.
      return flow.FlowDirection switch
      {
        Flow.FlowDirectionType.In inletSpec => MakeInletMonitors(flow, inletSpec, convergenceCriteria),
        Flow.FlowDirectionType.Out outletSpec => MakeOutletMonitors(flow, outletSpec, convergenceCriteria),
        _ => new List<BoundaryMonitor>()
      };
    }

    /// <summary>
    /// Each outlet specification gives two monitors. Mass flow gives MassFlowRate then Pressure,
    /// normal speed gives MassFlowRate then VelocityMagnitude, and pressure gives VelocityMagnitude
    /// then Pressure.
    /// </summary>
    private static IEnumerable<BoundaryMonitor> MakeOutletMonitors(Flow flow, Flow.FlowDirectionType.Out outletSpec, double convergenceCriteria)
    {
      List<BoundaryMonitor> retMons = new List<BoundaryMonitor>();
      // A specification not matched by any case adds nothing, so the method returns an empty list.
      switch (outletSpec.FlowSpecification)
      {
        case Flow.FlowSpecificationType.MassFlow _:
          retMons.Add(MakeFlowMonitor(flow, BoundaryMonitor.MonitoredVariableType.MassFlowRate, convergenceCriteria));
          retMons.Add(MakeFlowMonitor(flow, BoundaryMonitor.MonitoredVariableType.Pressure, convergenceCriteria));
          break;
        case Flow.FlowSpecificationType.NormalSpeed _:
          retMons.Add(MakeFlowMonitor(flow, BoundaryMonitor.MonitoredVariableType.MassFlowRate, convergenceCriteria));
          retMons.Add(MakeFlowMonitor(flow, BoundaryMonitor.MonitoredVariableType.VelocityMagnitude, convergenceCriteria));
          break;
        case Flow.FlowSpecificationType.Pressure _:
          retMons.Add(MakeFlowMonitor(flow, BoundaryMonitor.MonitoredVariableType.VelocityMagnitude, convergenceCriteria));
          retMons.Add(MakeFlowMonitor(flow, BoundaryMonitor.MonitoredVariableType.Pressure, convergenceCriteria));
          break;
      }
      return retMons;
    }

    /// <summary>
    /// Inlets given by mass flow or normal speed watch total pressure plus the specified quantity;
    /// pressure inlets get the same pair as pressure outlets.
    /// </summary>
    private static IEnumerable<BoundaryMonitor> MakeInletMonitors(Flow flow, Flow.FlowDirectionType.In inletSpec, double convergenceCriteria)
    {
      List<BoundaryMonitor> retMons = new List<BoundaryMonitor>();
      // For example, a mass-flow inlet yields TotalPressure then MassFlowRate, in that order. A
      // specification outside these three cases yields an empty list.
      switch (inletSpec.FlowSpecification)
      {
        case Flow.FlowSpecificationType.MassFlow _:
          retMons.Add(MakeFlowMonitor(flow, BoundaryMonitor.MonitoredVariableType.TotalPressure, convergenceCriteria));
          retMons.Add(MakeFlowMonitor(flow, BoundaryMonitor.MonitoredVariableType.MassFlowRate, convergenceCriteria));
          break;
        case Flow.FlowSpecificationType.NormalSpeed _:
          retMons.Add(MakeFlowMonitor(flow, BoundaryMonitor.MonitoredVariableType.TotalPressure, convergenceCriteria));
          retMons.Add(MakeFlowMonitor(flow, BoundaryMonitor.MonitoredVariableType.VelocityMagnitude, convergenceCriteria));
          break;
        case Flow.FlowSpecificationType.Pressure _:
          retMons.Add(MakeFlowMonitor(flow, BoundaryMonitor.MonitoredVariableType.VelocityMagnitude, convergenceCriteria));
          retMons.Add(MakeFlowMonitor(flow, BoundaryMonitor.MonitoredVariableType.Pressure, convergenceCriteria));
          break;
      }
      return retMons;
    }
  }
}
