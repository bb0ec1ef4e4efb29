// Stand-in for the solver client's datamodel: the settings of one fluid or solid cell zone.
namespace Melmedex.Study.Fluent.Service.Datamodel
{
    public class FluidZone : EntityDto
    {
        public FluidZone(int id, string name)
            : base(name)
        {
            Id = id;
        }

        public int Id { get; }
        public string SolidMaterialName { get; set; }
        public bool IsLaminar { get; set; }
        public bool IsSource { get; set; }
        public double MomentumSourceX { get; set; }
        public double MomentumSourceY { get; set; }
        public double MomentumSourceZ { get; set; }
        public double EnergySource { get; set; }
        public bool IsPorosity { get; set; }
        public double Porosity { get; set; }
        public double InertiaResistanceX { get; set; }
        public double InertiaResistanceY { get; set; }
        public double InertiaResistanceZ { get; set; }
        public double InversePermeabilityX { get; set; }
        public double InversePermeabilityY { get; set; }
        public double InversePermeabilityZ { get; set; }
        public bool IsConical { get; set; }
        public double ConeHalfAngle { get; set; }
        public double ConeAxisX { get; set; }
        public double ConeAxisY { get; set; }
        public double ConeAxisZ { get; set; }
        public double ConeAxisPointX { get; set; }
        public double ConeAxisPointY { get; set; }
        public double ConeAxisPointZ { get; set; }
        public double Direction1X { get; set; }
        public double Direction1Y { get; set; }
        public double Direction1Z { get; set; }
        public double Direction2X { get; set; }
        public double Direction2Y { get; set; }
        public double Direction2Z { get; set; }
    }
}
