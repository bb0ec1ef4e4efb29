// Stand-in for the solver client's datamodel: the boundary-condition entities.
using System.Collections.Generic;

namespace Melmedex.Study.Fluent.Service.Datamodel
{
    public enum InletType
    {
        Velocity,
        MassFlow,
        Pressure,
        PressureAnglesTemperature
    }

    public enum OutletType
    {
        Pressure,
        Velocity,
        MassFlow
    }

    public enum SlipSpec
    {
        NoSlip,
        Slip
    }

    public enum ThermalSpecification
    {
        Adiabatic,
        Temperature,
        HeatFlux,
        Convection,
        Radiation,
        Mixed,
        MixedBulkTemperatureAndHeatTransferCoefficient,
        MixedBulkTemperatureAndRadiation,
        MixedBulkRadiation
    }

    public class InletDto : EntityDto
    {
        public InletDto(string name)
            : base(name)
        {
        }

        public InletType InletType { get; set; }
        public bool IsThermal { get; set; }
        public IList<double> MassFlowRate { get; set; }
        public IList<double> NormalSpeed { get; set; }
        public IList<double> TotalPressure { get; set; }
        public bool IncludeFan { get; set; }
        public IList<double> FanPressureRise { get; set; }
        public IList<double> Temperature { get; set; }
        public IList<double> TotalTemperature { get; set; }
        public double AngularSpeed { get; set; }
        public double AxialSpeed { get; set; }
        public double RadialSpeed { get; set; }
        public double TangentialSpeed { get; set; }
        public double LocalCoordAxisX { get; set; }
        public double LocalCoordAxisY { get; set; }
        public double LocalCoordAxisZ { get; set; }
        public double LocalCoordOriginX { get; set; }
        public double LocalCoordOriginY { get; set; }
        public double LocalCoordOriginZ { get; set; }
    }

    public class OutletDto : EntityDto
    {
        public OutletDto(string name)
            : base(name)
        {
        }

        public OutletType OutletType { get; set; }
        public bool IsThermal { get; set; }
        public IList<double> MassFlowRate { get; set; }
        public IList<double> NormalSpeed { get; set; }
        public IList<double> StaticPressure { get; set; }
        public bool IncludeFan { get; set; }
        public IList<double> FanPressureRise { get; set; }
        public IList<double> Temperature { get; set; }
        public IList<double> OutletNormalSpeedTemperature { get; set; }
    }

    public class WallDto : EntityDto
    {
        public WallDto(string name)
            : base(name)
        {
        }

        public SlipSpec SlipSpec { get; set; }
        public bool IsThermal { get; set; }
        public string ThermalWallMaterial { get; set; }
        public ThermalSpecification WallHeatSpec { get; set; }
        public double RadiationTemperature { get; set; }
        public double Emissivity { get; set; }
        public double ConvectionTemperature { get; set; }
        public double HeatTransferCoefficient { get; set; }
        public IList<double> HeatFlux { get; set; }
        public IList<double> Temperature { get; set; }
        public bool IsInMotion { get; set; }
        public bool Rotating { get; set; }
        public double AngularSpeed { get; set; }
        public double LocalCoordAxisX { get; set; }
        public double LocalCoordAxisY { get; set; }
        public double LocalCoordAxisZ { get; set; }
        public double LocalCoordOriginX { get; set; }
        public double LocalCoordOriginY { get; set; }
        public double LocalCoordOriginZ { get; set; }
        public bool Translating { get; set; }
        public double TranslationalSpeed { get; set; }
        public double MotionDirectionAxisX { get; set; }
        public double MotionDirectionAxisY { get; set; }
        public double MotionDirectionAxisZ { get; set; }
    }

    public class HeatTransferDto : EntityDto
    {
        public HeatTransferDto(string name)
            : base(name)
        {
        }

        public ThermalSpecification WallHeatSpec { get; set; }
        public string ThermalWallMaterial { get; set; }
        public double RadiationTemperature { get; set; }
        public double Emissivity { get; set; }
        public double ConvectionTemperature { get; set; }
        public double HeatTransferCoefficient { get; set; }
        public IList<double> HeatFlux { get; set; }
        public IList<double> SolidTemperature { get; set; }
    }

    public class SymmetryDto : EntityDto
    {
        public SymmetryDto(string name)
            : base(name)
        {
        }
    }
}
