/*
 * Converts a clockwise angle in degrees and a radius into a WPF point, and shifts points by a
 * given offset.
 */
using System;

namespace RegistryFixerUI
{
    public static class Utils
    {
        public static System.Windows.Point ComputeCartesianCoordinate(double angle, double radius)
        {
            // Subtracting 90 puts zero degrees at the top: angle 0, radius 10 gives (0, -10);
            // angle 90 gives (10, 0).
            double angleRad = Math.PI / 180.0 * (angle - 90);

            double x = radius * Math.Cos(angleRad);
            double y = radius * Math.Sin(angleRad);

            return new System.Windows.Point(x, y);
        }

        public static System.Windows.Point Offset(this System.Windows.Point point, double X, double Y)
        {
            return new System.Windows.Point(point.X + X, point.Y + Y);
        }
    }
}
