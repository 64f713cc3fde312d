// Stand-in for Revit's API (Autodesk.Revit.DB), which needs Revit itself: vectors, transforms,
// planes and curves, with only the members that the project calls.
using System;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ Zero { get; } = new XYZ(0, 0, 0);
        public static XYZ BasisX { get; } = new XYZ(1, 0, 0);
        public static XYZ BasisY { get; } = new XYZ(0, 1, 0);
        public static XYZ BasisZ { get; } = new XYZ(0, 0, 1);

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator *(XYZ a, double d) => new XYZ(a.X * d, a.Y * d, a.Z * d);
        public static XYZ operator *(double d, XYZ a) => a * d;
        public static XYZ operator /(XYZ a, double d) => new XYZ(a.X / d, a.Y / d, a.Z / d);

        public XYZ Negate() => this * -1;
        public double DotProduct(XYZ v) => X * v.X + Y * v.Y + Z * v.Z;
        public XYZ CrossProduct(XYZ v) => new XYZ(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public double GetLength() => Math.Sqrt(DotProduct(this));
        public XYZ Normalize() => this / GetLength();
        public double DistanceTo(XYZ p) => (this - p).GetLength();
        public bool IsAlmostEqualTo(XYZ p) => DistanceTo(p) < 1e-9;

        public override string ToString() => $"({X:0.###}, {Y:0.###}, {Z:0.###})";
    }

    public class Transform
    {
        private Transform()
        {
        }

        public XYZ BasisX { get; set; } = XYZ.BasisX;
        public XYZ BasisY { get; set; } = XYZ.BasisY;
        public XYZ BasisZ { get; set; } = XYZ.BasisZ;
        public XYZ Origin { get; set; } = XYZ.Zero;

        /// <summary>
        /// Rotation by angle (radians, right-handed) about an axis through the origin.
        /// </summary>
        public static Transform CreateRotation(XYZ axis, double angle)
        {
            XYZ u = axis.Normalize();
            XYZ Turn(XYZ v) => v * Math.Cos(angle) + u.CrossProduct(v) * Math.Sin(angle) + u * (u.DotProduct(v) * (1 - Math.Cos(angle)));
            return new Transform { BasisX = Turn(XYZ.BasisX), BasisY = Turn(XYZ.BasisY), BasisZ = Turn(XYZ.BasisZ) };
        }

        public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        public XYZ OfPoint(XYZ p) => Origin + OfVector(p);
    }

    public class Plane
    {
        private Plane(XYZ normal, XYZ origin)
        {
            Normal = normal.Normalize();
            Origin = origin;
            XYZ helper = Math.Abs(Normal.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX;
            XVec = helper.CrossProduct(Normal).Normalize();
            YVec = Normal.CrossProduct(XVec);
        }

        public XYZ Normal { get; }
        public XYZ Origin { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane(normal, origin);

        internal bool Contains(XYZ p) => Math.Abs((p - Origin).DotProduct(Normal)) < 1e-9;
    }

    public abstract class Curve
    {
        public abstract XYZ GetEndPoint(int index);

        internal abstract bool LiesIn(Plane plane);
    }

    public class Line : Curve
    {
        private readonly XYZ m_start;
        private readonly XYZ m_end;

        private Line(XYZ start, XYZ end)
        {
            m_start = start;
            m_end = end;
        }

        public XYZ Direction => (m_end - m_start).Normalize();

        public static Line CreateBound(XYZ start, XYZ end)
        {
            // Only end points within 1e-9 of each other are refused here; Revit refuses any line
            // shorter than the application's short curve tolerance.
            if (start.IsAlmostEqualTo(end))
            {
                throw new ArgumentException("The line is too short.");
            }
            return new Line(start, end);
        }

        /// <summary>
        /// Any index other than 0 gives the end point here, while Revit throws for an index other
        /// than 0 or 1.
        /// </summary>
        public override XYZ GetEndPoint(int index) => index == 0 ? m_start : m_end;

        internal override bool LiesIn(Plane plane) => plane.Contains(m_start) && plane.Contains(m_end);
    }

    public class Arc : Curve
    {
        private readonly Plane m_plane;
        private readonly double m_startAngle;
        private readonly double m_endAngle;

        private Arc(Plane plane, double radius, double startAngle, double endAngle)
        {
            m_plane = plane;
            Radius = radius;
            m_startAngle = startAngle;
            m_endAngle = endAngle;
        }

        public XYZ Center => m_plane.Origin;
        public XYZ Normal => m_plane.Normal;
        public double Radius { get; }

        /// <summary>
        /// Arc in the plane around its origin, angles measured from the plane's XVec.
        /// </summary>
        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle)
        {
            if (radius <= 0 || endAngle <= startAngle)
            {
                throw new ArgumentException("The arc is degenerate.");
            }
            return new Arc(plane, radius, startAngle, endAngle);
        }

        public override XYZ GetEndPoint(int index)
        {
            // As with Line here, any index but 0 gives the end point; Revit accepts only 0 and 1.
            double angle = index == 0 ? m_startAngle : m_endAngle;
            return Center + (m_plane.XVec * Math.Cos(angle) + m_plane.YVec * Math.Sin(angle)) * Radius;
        }

        internal override bool LiesIn(Plane plane) => plane.Contains(Center) && Math.Abs(Math.Abs(plane.Normal.DotProduct(Normal)) - 1) < 1e-9;
    }
}
