/*
 * Builds Fluent Scheme text for monitors: report definitions, convergence-stop conditions and plot
 * definitions. Every builder takes the boundary monitors found in the DTO list, appends the
 * automatic monitors after them, and names each monitor by its position in that combined list.
 * Because the order is the same in each builder, the report names used by the convergence and plot
 * commands match the names in the report definitions. Building the report definitions also looks
 * up surface names and ids in a zone-to-id map and can add new ids to that map. Separate
 * predicates report whether any monitors, or any halting monitors, exist.
 */
namespace Melmedex.Artemis.Proxy.Fluent.Utils;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Melmedex.Artemis.Contracts.Data.Objects;
using Melmedex.Artemis.Proxy.Module.Contracts.Contexts;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Coupling;
using Melmedex.Artemis.Simulation.Contracts.Data.Objects.Physics.Fluid.BoundaryConditions;
using Melmedex.Study.Fluent.Service.Datamodel;
using Melmedex.Study.Fluent.Service.Datamodel.Detail;

public static class MonitorUtils
{
    /// <summary>
    /// Only PhysicsConditionDto entries are tested, so a monitor type counts only if it derives
    /// from that DTO type. The result is true if at least one boundary, volume or point monitor is
    /// present.
    /// </summary>
    public static bool AnyClientDefinedMonitors(this IEnumerable<ArtemisObjectDto> artemisDtos)
    {
        return artemisDtos.OfType<PhysicsConditionDto>()
            .Any(b => b is BoundaryMonitor || b is VolumeMonitor || b is PointMonitor);
    }

    public static bool AnyMonitors(
        this IEnumerable<ArtemisObjectDto> artemisDtos,
        IEnumerable<BoundaryMonitor> autos)
    {
        // Client-defined monitors are checked first, so the automatic monitors are enumerated only
        // when the DTO list has none.
        return AnyClientDefinedMonitors(artemisDtos) || autos.Any();
    }

    public static bool AnyHaltingMonitors(
        this IEnumerable<ArtemisObjectDto> artemisDtos,
        IEnumerable<BoundaryMonitor> autos)
    {
        // The list is materialized once because it is filtered twice below.
        var objectDtos = artemisDtos.ToList();

        var anyConvergeableBoundaryMonitors =
            objectDtos.OfType<BoundaryMonitor>().Any(m =>
                m.MonitorOperation is BoundaryMonitor.MonitorType.Halt);
        var anyConvergeableVolumeMonitors =
            objectDtos.OfType<VolumeMonitor>().Any(v =>
                v.MonitorOperation is VolumeMonitor.MonitorType.Halt);

        // Volume monitors take part in this check, but only boundary monitors (from the DTOs and
        // the automatic list) reach the convergence command.
        return anyConvergeableBoundaryMonitors || anyConvergeableVolumeMonitors || autos.Any(m =>
            m.MonitorOperation is BoundaryMonitor.MonitorType.Halt);
    }

    public static string MonitorConvergence(
        this IEnumerable<ArtemisObjectDto> artemisDtos,
        IEnumerable<BoundaryMonitor> autos)
    {
        // The DTO monitors must come before the automatic ones, in this order, because
        // MakeMonitorPlotCommand and MakeMonitorSchemeCommand number them the same way.
        var boundaryMonitors = artemisDtos.OfType<BoundaryMonitor>().ToList();
        boundaryMonitors.AddRange(autos);
        // ToDictionary calls the value selector once per monitor, in list order, so the first
        // monitor gets index 0, the second gets 1, and so on. A monitor equal to an earlier one
        // becomes a duplicate key, and ToDictionary throws.
        var id = 0;
        var consistentNameMap =
            boundaryMonitors.ToDictionary(m => m, m => MakeMonitorName(m, id++));

        return MakeMonitorConvergenceCommand(boundaryMonitors, consistentNameMap);
    }

    public static IEnumerable<BoundaryMonitor> CreateAutoMonitors(this SolveContext context)
    {
        // A new scenarios object is created on each call, and the monitors it derives from the
        // solve context are returned unchanged.
        var haltScenarios = new AutoHaltMonitorScenarios();
        return haltScenarios.AdditionalBoundaryMonitors(context);
    }

    public static string MonitorPlots(
        this IEnumerable<ArtemisObjectDto> artemisDtos,
        IEnumerable<BoundaryMonitor> autos)
    {
        var boundaryMonitors = artemisDtos.OfType<BoundaryMonitor>().ToList();
        boundaryMonitors.AddRange(autos);
        return MakeMonitorPlotCommand(boundaryMonitors);
    }

    /// <summary>
    ///     A monitor plot can only monitor names consistent with convergence monitors.
    /// </summary>
    private static string MakeMonitorPlotCommand(IEnumerable<BoundaryMonitor> boundaryMonitors)
    {
        // Arguments are evaluated left to right, so the plot name, the plot window and the report
        // name all use the same id before id++ advances it. For the first monitor the result is
        // "monitor-plot-0", window 0, and a report name built with index 0.
        var id = 0;
        var plots = boundaryMonitors.ToList().Select(m =>
            MakeMonitorPlot(MakeMonitorPlotName(id),
                id,
                MakeMonitorName(m, id++),
                MakeLabel(m),
                !(m.Name?.StartsWith("Auto") ?? false))).ToList();
        // The plot entries are concatenated without separators and wrapped in one pair of
        // parentheses, which makes a Scheme list.
        return FluentSchemeUtils.AddParentheses(string.Join("", plots));
    }

    public static string MakeMonitorSchemeCommand(
        this IList<ArtemisObjectDto> artemisDtos,
        IEnumerable<BoundaryMonitor> autos,
        Dictionary<string, string> zoneToSurfaceIds)
    {
        var boundaryMonitors = artemisDtos.OfType<BoundaryMonitor>().ToList();
        boundaryMonitors.AddRange(autos);
        // Monitors whose FluidCondition is one of these region-interface object ids are resolved
        // to a single interface zone, not to every matching zone.
        var regionInterfaceIds = artemisDtos.OfType<RegionInterface>()
            .Select(ri => ri.ObjectId).ToHashSet();

        var idx = 0;
        // The Select is lazy, so idx advances only while string.Join enumerates it. That happens
        // exactly once, which keeps the indices 0..n-1 in list order.
        var monitors = boundaryMonitors.Select(m =>
        {
            // The caller's zoneToSurfaceIds dictionary is passed through, so any id allocated
            // during the lookup stays in the caller's map.
            var surfaceNamesAndIds = GetSurfaceNamesAndIds(m, regionInterfaceIds, zoneToSurfaceIds);
            return MakeMonitor(m, surfaceNamesAndIds, idx++);
        });
        return FluentSchemeUtils.AddParentheses(string.Join("", monitors));
    }

    /// <summary>
    ///     Surface names can be either file name or an encoded form of actual names. For newly
    ///     created surfaces we don't have a file name, so we need to use the encoded form.
    ///     <param name="boundaryMonitor">Used for region interfaces</param>
    ///     <param name="regionInterfaceIds">There is special handling for region interfaces</param>
    ///     <param name="zoneToSurfaceIds">A map from zone to surface ids</param>
    /// </summary>
    private static Tuple<string, string> GetSurfaceNamesAndIds(
        BoundaryMonitor boundaryMonitor,
        IReadOnlySet<Guid> regionInterfaceIds,
        Dictionary<string, string> zoneToSurfaceIds)
    {
        // The names list and the ids list are filled in step, so the i-th name belongs to the i-th
        // id in the space-joined strings.
        var ids = new List<string>();
        var names = new List<string>();
        var bmTopName = FluentSchemeUtils.MakeFluentTopologyName(boundaryMonitor.FluidCondition);

        void AddNameAndId(string key)
        {
            var val = GetZoneId(key, zoneToSurfaceIds);
            names.Add(key);
            ids.Add(val);
        }

        if (regionInterfaceIds.Contains(boundaryMonitor.FluidCondition))
        {
            var fluentName = ZoneUtils.ToRegionInterfaceFluentName(bmTopName);
            // We can't know whether zone if the left or right side of the region interface
            var key = zoneToSurfaceIds.First(z =>
                z.Key.StartsWith(fluentName) && z.Key.Contains("src")).Key;
            AddNameAndId(key);
        }
        else
        {
            // The match is a plain substring test, so every zone key that contains the topology
            // name is included. If no key matches, both joined strings are empty, and MakeMonitor
            // then emits nothing.
            foreach (var key in zoneToSurfaceIds.Keys.Where(z => z.Contains(bmTopName)))
            {
                AddNameAndId(key);
            }
        }

        return new Tuple<string, string>(string.Join(" ", names), string.Join(" ", ids));
    }

    private static string GetZoneId(string zone, Dictionary<string, string> zoneToSurfaceIds)
    {
        // An existing zone returns its recorded id. An unknown zone gets a new id, which is also
        // stored in the map so later lookups return the same id.
        return !zoneToSurfaceIds.ContainsKey(zone)
            ? CreateNewZoneAndRecord(zone, ref zoneToSurfaceIds)
            : zoneToSurfaceIds[zone];
    }

    private static string CreateNewZoneAndRecord(
        string zone,
        ref Dictionary<string, string> zoneToSurfaceIds)
    {
        // The ref modifier does not matter here. The dictionary object itself is changed, so the
        // caller sees the new entry either way.
        var id = MaxIdFromMap(zoneToSurfaceIds);
        zoneToSurfaceIds[zone] = id;
        return id;
    }

    private static string MaxIdFromMap(Dictionary<string, string> zoneToSurfaceIds)
    {
        // Every value must parse as an int, or Convert.ToInt32 throws. For the values "3" and "7"
        // the result is "8". For an empty map, DefaultIfEmpty supplies 0, so the result is "1".
        return (zoneToSurfaceIds
            .Select(z => Convert.ToInt32(z.Value))
            .DefaultIfEmpty()
            .Max() + 1).ToString();
    }

    private static string MakeMonitorConvergenceCommand(
        IList<BoundaryMonitor> boundaryMonitors,
        IDictionary<BoundaryMonitor, string> consistentNameMap)
    {
        var convergenceMonitors = boundaryMonitors
            .Where(b => b.MonitorOperation is BoundaryMonitor.MonitorType.Halt)
            .ToList();
        // This flag depends on the count of all boundary monitors, not only on the halting ones. A
        // single monitor gives "#t" and two or more give "#f".
        var type = boundaryMonitors.Count > 1 ? "#f" : "#t";

        // Indices are handed out in descending order. With three halting monitors, the first gets
        // report-convergence-2, the next gets -1, and the last gets -0. The decrement runs inside
        // the lazy Select, which string.Join enumerates once.
        var i = convergenceMonitors.Count - 1;
        // When no monitor halts, an empty string is returned, so the caller adds no convergence
        // condition.
        if (!convergenceMonitors.Any())
        {
            return string.Empty;
        }

        // Fluent bug #306725 - Need alist not assocs
        return "((frequency . 1) (condition . " + type + ") " +
               "(conv-reports" +
               string.Join("",
                   convergenceMonitors.Select(h =>
                       MakeMonitorConvergenceCommandFor(h, i--,
                           consistentNameMap[h]))) +
               "))" +
               "(check-for . #f))";
    }

    private static string MakeMonitorConvergenceCommandFor(
        BoundaryMonitor boundaryMonitor,
        int index,
        string monitored)
    {
        // The callers pass only Halt monitors, so the target is normally the halt's convergence
        // target converted to SI units. The 0.0 default applies only to any other operation.
        var convergenceTarget = 0.0;
        if (boundaryMonitor.MonitorOperation is BoundaryMonitor.MonitorType.Halt h)
        {
            convergenceTarget = h.ConvergenceTarget.ToSI();
        }

        // Both forms tell the solver to ignore the first 30 iteration values and to compare
        // against the previous 5.
        const int iterationToConsider = 30;
        const int iterationsPreviousToConsider = 5;
        // Every index other than 0 gets the short form: empty old-props, with the creation
        // iteration set to 30. Index 0, which is the last halting monitor in the list, gets the
        // full old-props form with the creation iteration set to 0.
        if (index != 0)
        {
            return
                $"((name . \"report-convergence-{index}\") " +
                "(old-props)" +
                $"(previous-values-to-consider . {iterationsPreviousToConsider})" +
                $"(initial-values-to-ignore . {iterationToConsider})" +
                $"(iteration-at-creation-or-edit . {iterationToConsider})" +
                "(stop-criterion . " + convergenceTarget.ToString(
                    CultureInfo.InvariantCulture) +
                ")" +
                "(report-defs . \"" + monitored +
                "\") (active? . #t) (print? . #t) (previous-values))";
        }

        return
            $"((name . \"report-convergence-{index}\")" +
            "(old-props active? #t frequency 1 report-defs (\"" +
            monitored + "\") " +
            $"frequency-of \"iteration\" convergence-points 1 " +
            $"initial-values-to-ignore {iterationToConsider}" +
            $" iteration-at-creation-or-edit 0 stop-time-step? #f " +
            $"name \"report-convergence-{index}\" " +
            "type \"report-convergence\") " +
            $"(previous-values-to-consider . {iterationsPreviousToConsider})" +
            $"(initial-values-to-ignore . {iterationToConsider})" +
            "(iteration-at-creation-or-edit . 0)" +
            "(stop-criterion . " +
            convergenceTarget.ToString(CultureInfo.InvariantCulture) + ")" +
            "(active? . #t) (print? . #t)(report-defs . \"" + monitored +
            "\")";
    }

    private static string MakeMonitor(
        BoundaryMonitor boundaryMonitor,
        Tuple<string, string> surfaceNameAndIds,
        int idx)
    {
        // The name is computed even when the monitor yields no zones. Because idx was already
        // consumed, numbering stays aligned with the convergence and plot commands.
        var name = MakeMonitorName(boundaryMonitor, idx);

        var variable = FluentSurfaceVariableName(boundaryMonitor.MonitorVariable);

        var (fluentZoneNames, ids) = surfaceNameAndIds;

        var zones = GetZoneName(boundaryMonitor, fluentZoneNames, ids);
        var scaled = VariableFluxScaled(boundaryMonitor.MonitorVariable);
        // An empty zone string means no surface matched, and the whole report definition is then
        // left out.
        return !zones.Any()
            ? string.Empty
            : MakeMonitorString(name, variable, zones, scaled);
    }

    private static string VariableFluxScaled(
        BoundaryMonitor.MonitoredVariableType boundaryMonitorMonitoredVariable)
    {
        // Only the three drag components get the scaled flag. Every other variable adds nothing to
        // the report definition.
        if (boundaryMonitorMonitoredVariable != BoundaryMonitor.MonitoredVariableType.DragFx &&
            boundaryMonitorMonitoredVariable != BoundaryMonitor.MonitoredVariableType.DragFy &&
            boundaryMonitorMonitoredVariable != BoundaryMonitor.MonitoredVariableType.DragFz)
        {
            return string.Empty;
        }

        return "(scaled? . #f)";
    }

    private static string GetZoneName(
        BoundaryMonitor boundaryMonitor,
        string fluentZoneNames,
        string ids)
    {
        // string.Any tests for characters, so this checks whether each joined string is non-empty.
        if (!fluentZoneNames.Any() &&
            !ids.Any()) // Note that the ids would be superfluous, but we'll check them, too.
        {
            return string.Empty;
        }

        // perZone is false, so the pressure, temperature and heat-flux arms all produce the
        // surface-ids form. Only HeatTransferCoefficient uses the zone-ids form, and the drag arms
        // pass names only, with no ids.
        var perZone = false;
        return boundaryMonitor.MonitorVariable switch
        {
            BoundaryMonitor.MonitoredVariableType.TotalPressure
                or BoundaryMonitor.MonitoredVariableType.Pressure
                or BoundaryMonitor.MonitoredVariableType.TotalPressureMax
                or BoundaryMonitor.MonitoredVariableType.TotalPressureMin
                or BoundaryMonitor.MonitoredVariableType.PressureMax
                or BoundaryMonitor.MonitoredVariableType.PressureMin
                          => perZone
                    ? MakeZoneName(fluentZoneNames, ids)
                    : MakeSurfaceName(fluentZoneNames, ids),

            BoundaryMonitor.MonitoredVariableType.MassFlowRate
                or BoundaryMonitor.MonitoredVariableType.VolumeFlowRate
                               => MakeSurfaceName(fluentZoneNames, ids),

            BoundaryMonitor.MonitoredVariableType.VelocityMagnitude
                or BoundaryMonitor.MonitoredVariableType.VelocityMin
                or BoundaryMonitor.MonitoredVariableType.VelocityMax
                              => MakeSurfaceName(fluentZoneNames, ids),

            BoundaryMonitor.MonitoredVariableType.Temperature
                or BoundaryMonitor.MonitoredVariableType.TemperatureMin
                or BoundaryMonitor.MonitoredVariableType.TemperatureMax
                          => perZone
                    ? MakeZoneName(fluentZoneNames, ids)
                    : MakeSurfaceName(fluentZoneNames, ids),

            BoundaryMonitor.MonitoredVariableType.HeatFlux
                           => perZone
                    ? MakeZoneName(fluentZoneNames, ids)
                    : MakeSurfaceName(fluentZoneNames, ids),

            BoundaryMonitor.MonitoredVariableType.HeatTransferCoefficient
                           => MakeZoneName(fluentZoneNames, ids),

            BoundaryMonitor.MonitoredVariableType.DragFx
                or BoundaryMonitor.MonitoredVariableType.DragFy
                or BoundaryMonitor.MonitoredVariableType.DragFz => MakeThreadName(fluentZoneNames),

            _ => throw new ArgumentOutOfRangeException()
        };
    }

    private static string MakeThreadName(string zones) => "(thread-names " + zones + ")";

    private static string MakeSurfaceName(string zones, string ids) =>
        "(surface-ids " + ids + ") (surface-names " + zones + ") (per-surface? . #f)";

    private static string MakeZoneName(string zones, string ids) =>
        "(zone-ids " + ids + ") (zone-names " + zones + ") (per-zone? . #f)";

    private static string MakeMonitorString(
        string name,
        string variable,
        string zones,
        string scaled) =>
        "((name . \"" + name + "\") " +
        $"(report-definition {variable}" +
        "(old-props)" + zones +
        "(average-over . 1) (phase . \"mixture\") (report-type . \"\")" +
        scaled + "))";

    private static string MakeMonitorName(BoundaryMonitor boundaryMonitor, int idx)
    {
        // A boundary-located monitor gets its variable code plus "m" and its position. A
        // face-located monitor gets its variable code plus the face location. Any other location
        // gives an empty name.
        switch (boundaryMonitor.SpecializeMonitorLocation)
        {
            case BoundaryMonitor.SpecifyLocation.MonitorBoundary _:
                return MakeMonitorNameForMonitor(boundaryMonitor, idx);
            case BoundaryMonitor.SpecifyLocation.MonitorFace face:
                return MakeMonitorNameForFace(boundaryMonitor);
            default:
                return string.Empty;
        }
    }

    private static string MakeMonitorNameForFace(BoundaryMonitor boundaryMonitor)
    {
        var location = "";
        if (boundaryMonitor.SpecializeMonitorLocation is
            BoundaryMonitor.SpecifyLocation.MonitorFace specify)
        {
            // Every occurrence of "ACE" is removed from the location's text. The name does not
            // depend on the index, so two monitors with the same variable on the same face receive
            // the same name.
            location = specify.Location.ToString()?.Replace("ACE", string.Empty);
        }

        return FluentSchemeUtils.MakeFluentTopologyNames(new[]
        {
            ShortenedForm(
                boundaryMonitor.MonitorVariable),
            location!
        });
    }

    private static string MakeMonitorNameForMonitor(BoundaryMonitor boundaryMonitor, int idx)
    {
        // For example, a Pressure monitor at index 2 is built from the parts "p" and "m2".
        return FluentSchemeUtils.MakeFluentTopologyNames(new[]
        {
            ShortenedForm(
                boundaryMonitor.MonitorVariable),
            "m" + idx
        });
    }

    private static string ShortenedForm(BoundaryMonitor.MonitoredVariableType
        boundaryMonitorMonitoredVariable)
    {
        // These codes are the first part of every monitor name. Each supported variable needs an
        // entry here, because an unlisted one throws.
        return boundaryMonitorMonitoredVariable switch
        {
            BoundaryMonitor.MonitoredVariableType.Pressure       => "p",
            BoundaryMonitor.MonitoredVariableType.PressureMin    => "pl",
            BoundaryMonitor.MonitoredVariableType.PressureMax    => "ph",
            BoundaryMonitor.MonitoredVariableType.TotalPressure  => "tp",
            BoundaryMonitor.MonitoredVariableType.TotalPressureMin => "tpl",
            BoundaryMonitor.MonitoredVariableType.TotalPressureMax => "tph",
            BoundaryMonitor.MonitoredVariableType.MassFlowRate   => "mf",
            BoundaryMonitor.MonitoredVariableType.VolumeFlowRate => "vf",
            BoundaryMonitor.MonitoredVariableType.VelocityMagnitude => "ns",
            BoundaryMonitor.MonitoredVariableType.VelocityMin    => "nsl",
            BoundaryMonitor.MonitoredVariableType.VelocityMax    => "nsh",
            BoundaryMonitor.MonitoredVariableType.Temperature    => "t",
            BoundaryMonitor.MonitoredVariableType.TemperatureMin => "tl",
            BoundaryMonitor.MonitoredVariableType.TemperatureMax => "th",
            BoundaryMonitor.MonitoredVariableType.HeatFlux       => "hf",
            BoundaryMonitor.MonitoredVariableType.DragFx         => "dx",
            BoundaryMonitor.MonitoredVariableType.DragFy         => "dy",
            BoundaryMonitor.MonitoredVariableType.DragFz         => "dz",
            BoundaryMonitor.MonitoredVariableType.HeatTransferCoefficient => "hfw",
            _ => throw new ArgumentOutOfRangeException(nameof(boundaryMonitorMonitoredVariable), boundaryMonitorMonitoredVariable, null)
        };
    }

    private static string LongForm(BoundaryMonitor.MonitoredVariableType
        boundaryMonitorMonitoredVariable)
    {
        // Only pressure, total pressure and temperature are mapped. Any other variable throws.
        return boundaryMonitorMonitoredVariable switch
        {
            BoundaryMonitor.MonitoredVariableType.Pressure => "pressure",
            BoundaryMonitor.MonitoredVariableType.TotalPressure => "total-pressure",
            BoundaryMonitor.MonitoredVariableType.Temperature => "temperature",
            _ => throw new ArgumentOutOfRangeException(nameof(boundaryMonitorMonitoredVariable),
                boundaryMonitorMonitoredVariable, null)
        };
    }

    private static string FluentSurfaceVariableName(BoundaryMonitor.MonitoredVariableType
        monitoredVariable)
    {
        // Averaged variables use the area-weighted surface average, and the Min and Max variants
        // use the vertex minimum or maximum of the same field. Flow rates, heat-transfer
        // coefficient and drag use fixed report types instead of a field.
        return monitoredVariable switch
        {
            BoundaryMonitor.MonitoredVariableType.Pressure => MakeAveragedField("pressure"),
            BoundaryMonitor.MonitoredVariableType.PressureMin => MakeVertexMin("pressure"),
            BoundaryMonitor.MonitoredVariableType.PressureMax => MakeVertexMax("pressure"),
            BoundaryMonitor.MonitoredVariableType.TotalPressure =>
                MakeAveragedField("total-pressure"),
            BoundaryMonitor.MonitoredVariableType.TotalPressureMin =>
                MakeVertexMin("total-pressure"),
            BoundaryMonitor.MonitoredVariableType.TotalPressureMax =>
                MakeVertexMax("total-pressure"),
            BoundaryMonitor.MonitoredVariableType.MassFlowRate => "surface-massflowrate",
            BoundaryMonitor.MonitoredVariableType.VolumeFlowRate => "surface-volumeflowrate",
            BoundaryMonitor.MonitoredVariableType.VelocityMagnitude => MakeAveragedField(
                "velocity-magnitude"),
            BoundaryMonitor.MonitoredVariableType.VelocityMin => MakeVertexMin("velocity-magnitude"),
            BoundaryMonitor.MonitoredVariableType.VelocityMax => MakeVertexMax("velocity-magnitude"),
            BoundaryMonitor.MonitoredVariableType.Temperature => MakeAveragedField("temperature"),
            BoundaryMonitor.MonitoredVariableType.TemperatureMin => MakeVertexMin("temperature"),
            BoundaryMonitor.MonitoredVariableType.TemperatureMax => MakeVertexMax("temperature"),
            BoundaryMonitor.MonitoredVariableType.HeatFlux => MakeAveragedField("heat-flux"),
            BoundaryMonitor.MonitoredVariableType.HeatTransferCoefficient =>
                "flux-heattransfer",
            BoundaryMonitor.MonitoredVariableType.DragFx =>
                "drag(force-vector 1. 0. 0.)", // Force vector sets components
            BoundaryMonitor.MonitoredVariableType.DragFy => "drag(force-vector 0. 1. 0.)",
            BoundaryMonitor.MonitoredVariableType.DragFz => "drag(force-vector 0. 0. 1.)",
            _ => throw new ArgumentOutOfRangeException(nameof(monitoredVariable), monitoredVariable,
                null)
        };
    }

    private static string FluentVolumeVariableName(VolumeMonitor.MonitoredVariableType
        monitoredVariable)
    {
        // Volume monitors support only pressure, total pressure and temperature. Each is a volume
        // average of the named field, and any other variable throws.
        return monitoredVariable switch
        {
            VolumeMonitor.MonitoredVariableType.Pressure =>
                MakeVolumeAveragedField("pressure"),
            VolumeMonitor.MonitoredVariableType.TotalPressure => MakeVolumeAveragedField(
                "total-pressure"),
            VolumeMonitor.MonitoredVariableType.Temperature =>
                MakeVolumeAveragedField("temperature"),
            _ => throw new ArgumentOutOfRangeException(nameof(monitoredVariable), monitoredVariable,
                null)
        };
    }

    private static string MakeVolumeAveragedField(string variable) =>
        "volume-average (field . \"" + variable + "\")";

    private static string MakeAveragedField(string variable) =>
        "surface-areaavg (field . \"" + variable + "\")";

    private static string MakeVertexMin(string variable) =>
        "surface-vertexmin (field . \"" + variable + "\")";

    private static string MakeVertexMax(string variable) =>
        "surface-vertexmax (field . \"" + variable + "\")";

    private static string MakeMonitorPlot(string name, int id, string reportName, string label,
        bool isActive)
    {
        // Inactive plots are still defined, but they are written with active? set to #f.
        var act = isActive ? "#t" : "#f";
        return
            $"((name . \"{name}\")" +
            $"(plot-window . {id}) " +
            "(frequency . 1)" +
            "(flow-frequency . 1.) " +
            "(frequency-of . \"iteration\")" +
            "(report-defs \"" + reportName + "\") " +
            "(print? . #t) " +
            "(title . \"" + name + "\")" +
            "(x-label . \"iteration\") " +
            "(y-label . \"" + label + "\") " +
            "(active? . " + act + "))";
    }

    /// <summary>
    /// The label is the enum member's name split at capital letters. For example, TotalPressureMax
    /// becomes "Total Pressure Max".
    /// </summary>
    private static string MakeLabel(BoundaryMonitor m) =>
        AddSpaces(m.MonitorVariable.ToString());

    private static string AddSpaces(string needsSpaces) =>
        string.Concat(needsSpaces.Select(x => char.IsUpper(x) ? " " + x : x.ToString()))
            .TrimStart(' ');

    /// <summary>
    /// The plot name also serves as the plot's title, and its number matches the plot-window id.
    /// </summary>
    private static string MakeMonitorPlotName(int id) => $"monitor-plot-{id}";
}
