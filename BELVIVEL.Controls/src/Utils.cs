/*
 * Point helpers: polar-to-Cartesian conversion with zero degrees at the top, plus shifting.
 */
using System;
using System.Windows;

namespace BELVIVEL.Controls
{
	internal static class Utils
	{
		public static Point ComputeCartesianCoordinate(double angle, double radius)
		{
			// Subtracting 90 puts angle 0 at (0, -radius), which is straight up when Y grows
			// downward. Angle 90 gives (radius, 0).
			double angleRad = (Math.PI/180.0) * (angle - 90);
			double coordX = radius * Math.Cos(angleRad);
			double coordY = radius * Math.Sin(angleRad);
			return new Point(coordX, coordY);
		}
		public static Point Offset(this Point point, double X, double Y)
		{
			return new Point(point.X + X , point.Y + Y);
		}
	}
}
