using System.Numerics;

namespace Anaqsim
{
    /// <summary>
    /// A spatially variable area source/sink whose basis points lie inside a polygon of a
    /// domain; inside the polygon its surfaces give the top and bottom condition values.
    /// </summary>
    public class SVASPolygon
    {
        public string Label;
        internal Domain Domain;
        internal Complex[] Polygon;
        internal SVASSurface Top, Bottom;

        public bool InThisSVASPolygon(Spot sp)
        {
            return Domain.InLoop(Polygon, sp.C);
        }
    }
}
