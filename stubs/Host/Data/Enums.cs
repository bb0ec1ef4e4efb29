// Stand-in for the host platform's data model enumerations.
using System;

namespace Melmedex.Artemis.Simulation.Contracts.Data.Enums
{
    public enum MaterialState
    {
        Solid,
        Liquid,
        Gaseous
    }

    /// <summary>
    /// What a physics region solves. A solid region has no Fluid flag.
    /// </summary>
    [Flags]
    public enum FluidPhysicsTypes
    {
        None = 0,
        Fluid = 1,
        Thermal = 2
    }

    public enum AxisType
    {
        Xaxis,
        Yaxis,
        Zaxis
    }

    /// <summary>
    /// Base quantities of a unit. Temperature is a temperature difference (scaled only);
    /// AbsoluteTemperature asks for an offset conversion to kelvin.
    /// </summary>
    public enum SIUnitType
    {
        Length,
        Mass,
        Time,
        Temperature,
        AbsoluteTemperature,
        Angle,
        Amount
    }
}
