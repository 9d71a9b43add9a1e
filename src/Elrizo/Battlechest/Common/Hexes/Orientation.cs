/*
 * Immutable holder of nine doubles, eight coefficients and a start angle. Each value is set once
 * by the constructor and can only be read afterwards; the class does no computation of its own.
 */
namespace Elrizo.Battlechest.Common.Hexes
{
public class Orientation {
    public readonly double f0;
    public readonly double f1;
    public readonly double f2;
    public readonly double f3;
    public readonly double b0;
    public readonly double b1;
    public readonly double b2;
    public readonly double b3;
    public readonly double start_angle; // in multiples of 60°
    
    /// <summary>
    /// Arguments are stored in the order given, with no checks on their values.
    /// </summary>
    public Orientation(double f0, double f1, double f2, double f3, double b0, double b1, double b2, double b3, double start_angle) {
        this.f0 = f0; 
        this.f1 = f1; 
        this.f2 = f2; 
        this.f3 = f3; 
        this.b0 = b0; 
        this.b1 = b1; 
        this.b2 = b2; 
        this.b3 = b3; 
        this.start_angle = start_angle;
    }
}


}
