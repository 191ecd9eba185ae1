/*
 * Holds a DPI reading for each axis, together with a multiple for each axis, in a struct whose
 * properties stay settable after construction.
 */
namespace TrayBox.Model
{
    public struct Dpi
    {
        public Dpi(double x, double y, double xMultiple, double yMultiple)
        {
            X = x;
            Y = y;
            XMultiple = xMultiple;
            YMultiple = yMultiple;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double XMultiple { get; set; }
        public double YMultiple { get; set; }
    }
}
