// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): vectors, matrices, quaternions and bounding spheres.
// Row-vector conventions as in XNA: A * B applies A first, translation in M41..M43, right-handed, radians.
using System;
using System.Globalization;
using N = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }

    public enum ContainmentType { Disjoint, Contains, Intersects }

    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float TwoPi = (float)(Math.PI * 2);
        public const float PiOver2 = (float)(Math.PI / 2);
        public const float PiOver4 = (float)(Math.PI / 4);
        public static float ToRadians(float degrees) { return (float)(degrees * Math.PI / 180.0); }
        public static float Lerp(float a, float b, float amount) { return a + (b - a) * amount; }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static float WrapAngle(float angle)
        {
            double a = Math.IEEERemainder(angle, Math.PI * 2);
            if (a <= -Math.PI) a += Math.PI * 2;
            return (float)a;
        }
    }

    internal static class Fmt
    {
        public static string F(float f) { return f.ToString(CultureInfo.CurrentCulture); }
    }

    /// <summary>
    /// Unlike the XNA Point, this stub has no static Zero and does not implement
    /// IEquatable&lt;Point&gt;, so equality goes through the object overload or the operators.
    /// </summary>
    public struct Point
    {
        public int X, Y;
        public Point(int x, int y) { X = x; Y = y; }
        public static bool operator ==(Point a, Point b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Point a, Point b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Point p && this == p; }
        public override int GetHashCode() { return HashCode.Combine(X, Y); }
        public override string ToString() { return "{X:" + X + " Y:" + Y + "}"; }
    }

    /// <summary>
    /// Only the fields, equality and text form of the XNA Rectangle are in this stub; the Left,
    /// Right, Top, Bottom and Center properties, Empty, and the Contains, Intersects, Offset and
    /// Inflate methods of the library type are absent.
    /// </summary>
    public struct Rectangle
    {
        public int X, Y, Width, Height;
        public Rectangle(int x, int y, int width, int height) { X = x; Y = y; Width = width; Height = height; }
        public static bool operator ==(Rectangle a, Rectangle b) { return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height; }
        public static bool operator !=(Rectangle a, Rectangle b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Rectangle r && this == r; }
        public override int GetHashCode() { return HashCode.Combine(X, Y, Width, Height); }
        public override string ToString() { return "{X:" + X + " Y:" + Y + " Width:" + Width + " Height:" + Height + "}"; }
    }

    public struct Vector2 : IEquatable<Vector2>
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
        public Vector2(float value) { X = Y = value; }

        public static Vector2 Zero { get { return new Vector2(0, 0); } }
        public static Vector2 One { get { return new Vector2(1, 1); } }
        public static Vector2 UnitX { get { return new Vector2(1, 0); } }
        public static Vector2 UnitY { get { return new Vector2(0, 1); } }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }
        public float LengthSquared() { return X * X + Y * Y; }
        public void Normalize() { this = Normalize(this); }
        public static Vector2 Normalize(Vector2 v) { float l = v.Length(); return new Vector2(v.X / l, v.Y / l); }
        public static float Distance(Vector2 a, Vector2 b) { return (a - b).Length(); }
        public static float Dot(Vector2 a, Vector2 b) { return a.X * b.X + a.Y * b.Y; }
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return new Vector2(a.X + (b.X - a.X) * t, a.Y + (b.Y - a.Y) * t); }
        public static Vector2 Clamp(Vector2 v, Vector2 min, Vector2 max)
        {
            return new Vector2(MathHelper.Clamp(v.X, min.X, max.X), MathHelper.Clamp(v.Y, min.Y, max.Y));
        }
        public static Vector2 Transform(Vector2 v, Matrix m)
        {
            return new Vector2(v.X * m.M11 + v.Y * m.M21 + m.M41, v.X * m.M12 + v.Y * m.M22 + m.M42);
        }
        public static Vector2 Negate(Vector2 v) { return -v; }
        public static Vector2 Add(Vector2 a, Vector2 b) { return a + b; }
        public static Vector2 Subtract(Vector2 a, Vector2 b) { return a - b; }
        public static Vector2 Multiply(Vector2 a, float s) { return a * s; }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.X, -a.Y); }
        public static Vector2 operator *(Vector2 a, Vector2 b) { return new Vector2(a.X * b.X, a.Y * b.Y); }
        public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
        public static Vector2 operator *(float s, Vector2 a) { return a * s; }
        public static Vector2 operator /(Vector2 a, float s) { return new Vector2(a.X / s, a.Y / s); }
        public static Vector2 operator /(Vector2 a, Vector2 b) { return new Vector2(a.X / b.X, a.Y / b.Y); }
        public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
        public bool Equals(Vector2 o) { return X.Equals(o.X) && Y.Equals(o.Y); }
        public override bool Equals(object obj) { return obj is Vector2 v && Equals(v); }
        public override int GetHashCode() { return HashCode.Combine(X, Y); }
        public override string ToString() { return "{X:" + Fmt.F(X) + " Y:" + Fmt.F(Y) + "}"; }
    }

    public struct Vector3 : IEquatable<Vector3>
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public Vector3(float value) { X = Y = Z = value; }
        public Vector3(Vector2 v, float z) { X = v.X; Y = v.Y; Z = z; }

        public static Vector3 Zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 One { get { return new Vector3(1, 1, 1); } }
        public static Vector3 UnitX { get { return new Vector3(1, 0, 0); } }
        public static Vector3 UnitY { get { return new Vector3(0, 1, 0); } }
        public static Vector3 UnitZ { get { return new Vector3(0, 0, 1); } }
        public static Vector3 Up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 Down { get { return new Vector3(0, -1, 0); } }
        public static Vector3 Right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 Left { get { return new Vector3(-1, 0, 0); } }
        public static Vector3 Forward { get { return new Vector3(0, 0, -1); } }
        public static Vector3 Backward { get { return new Vector3(0, 0, 1); } }

        internal N.Vector3 ToN() { return new N.Vector3(X, Y, Z); }
        internal static Vector3 From(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }

        public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }
        public float LengthSquared() { return X * X + Y * Y + Z * Z; }
        public void Normalize() { this = Normalize(this); }
        public static Vector3 Normalize(Vector3 v) { float l = v.Length(); return new Vector3(v.X / l, v.Y / l, v.Z / l); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).Length(); }
        public static float DistanceSquared(Vector3 a, Vector3 b) { return (a - b).LengthSquared(); }
        public static float Dot(Vector3 a, Vector3 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z; }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
        public static Vector3 Clamp(Vector3 v, Vector3 min, Vector3 max)
        {
            return new Vector3(MathHelper.Clamp(v.X, min.X, max.X), MathHelper.Clamp(v.Y, min.Y, max.Y), MathHelper.Clamp(v.Z, min.Z, max.Z));
        }
        public static Vector3 Transform(Vector3 v, Matrix m) { return From(N.Vector3.Transform(v.ToN(), m.ToN())); }
        public static Vector3 TransformNormal(Vector3 v, Matrix m) { return From(N.Vector3.TransformNormal(v.ToN(), m.ToN())); }
        public static Vector3 Negate(Vector3 v) { return -v; }
        public static Vector3 Add(Vector3 a, Vector3 b) { return a + b; }
        public static Vector3 Subtract(Vector3 a, Vector3 b) { return a - b; }
        public static Vector3 Multiply(Vector3 a, float s) { return a * s; }
        public static Vector3 Multiply(Vector3 a, Vector3 b) { return a * b; }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.X, -a.Y, -a.Z); }
        public static Vector3 operator *(Vector3 a, Vector3 b) { return new Vector3(a.X * b.X, a.Y * b.Y, a.Z * b.Z); }
        public static Vector3 operator *(Vector3 a, float s) { return new Vector3(a.X * s, a.Y * s, a.Z * s); }
        public static Vector3 operator *(float s, Vector3 a) { return a * s; }
        public static Vector3 operator /(Vector3 a, float s) { return new Vector3(a.X / s, a.Y / s, a.Z / s); }
        public static Vector3 operator /(Vector3 a, Vector3 b) { return new Vector3(a.X / b.X, a.Y / b.Y, a.Z / b.Z); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public bool Equals(Vector3 o) { return X.Equals(o.X) && Y.Equals(o.Y) && Z.Equals(o.Z); }
        public override bool Equals(object obj) { return obj is Vector3 v && Equals(v); }
        public override int GetHashCode() { return HashCode.Combine(X, Y, Z); }
        public override string ToString() { return "{X:" + Fmt.F(X) + " Y:" + Fmt.F(Y) + " Z:" + Fmt.F(Z) + "}"; }
    }

    public struct Vector4 : IEquatable<Vector4>
    {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public Vector4(Vector3 v, float w) { X = v.X; Y = v.Y; Z = v.Z; W = w; }
        public Vector4(float value) { X = Y = Z = W = value; }

        public static Vector4 Zero { get { return new Vector4(0, 0, 0, 0); } }
        public static Vector4 One { get { return new Vector4(1, 1, 1, 1); } }
        public static Vector4 UnitX { get { return new Vector4(1, 0, 0, 0); } }
        public static Vector4 UnitY { get { return new Vector4(0, 1, 0, 0); } }
        public static Vector4 UnitZ { get { return new Vector4(0, 0, 1, 0); } }
        public static Vector4 UnitW { get { return new Vector4(0, 0, 0, 1); } }

        public float Length() { return (float)Math.Sqrt(LengthSquared()); }
        public float LengthSquared() { return X * X + Y * Y + Z * Z + W * W; }
        public void Normalize() { this = Normalize(this); }
        public static Vector4 Normalize(Vector4 v) { return v / v.Length(); }
        public static float Distance(Vector4 a, Vector4 b) { return (a - b).Length(); }
        public static float Dot(Vector4 a, Vector4 b) { return a.X * b.X + a.Y * b.Y + a.Z * b.Z + a.W * b.W; }
        public static Vector4 Lerp(Vector4 a, Vector4 b, float t) { return a + (b - a) * t; }
        public static Vector4 Transform(Vector4 v, Matrix m)
        {
            N.Vector4 r = N.Vector4.Transform(new N.Vector4(v.X, v.Y, v.Z, v.W), m.ToN());
            return new Vector4(r.X, r.Y, r.Z, r.W);
        }
        public static Vector4 Negate(Vector4 v) { return -v; }
        public static Vector4 Add(Vector4 a, Vector4 b) { return a + b; }
        public static Vector4 Subtract(Vector4 a, Vector4 b) { return a - b; }
        public static Vector4 Multiply(Vector4 a, float s) { return a * s; }

        public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W); }
        public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.X - b.X, a.Y - b.Y, a.Z - b.Z, a.W - b.W); }
        public static Vector4 operator -(Vector4 a) { return new Vector4(-a.X, -a.Y, -a.Z, -a.W); }
        public static Vector4 operator *(Vector4 a, Vector4 b) { return new Vector4(a.X * b.X, a.Y * b.Y, a.Z * b.Z, a.W * b.W); }
        public static Vector4 operator *(Vector4 a, float s) { return new Vector4(a.X * s, a.Y * s, a.Z * s, a.W * s); }
        public static Vector4 operator *(float s, Vector4 a) { return a * s; }
        public static Vector4 operator /(Vector4 a, float s) { return new Vector4(a.X / s, a.Y / s, a.Z / s, a.W / s); }
        public static bool operator ==(Vector4 a, Vector4 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W; }
        public static bool operator !=(Vector4 a, Vector4 b) { return !(a == b); }
        public bool Equals(Vector4 o) { return X.Equals(o.X) && Y.Equals(o.Y) && Z.Equals(o.Z) && W.Equals(o.W); }
        public override bool Equals(object obj) { return obj is Vector4 v && Equals(v); }
        public override int GetHashCode() { return HashCode.Combine(X, Y, Z, W); }
        public override string ToString() { return "{X:" + Fmt.F(X) + " Y:" + Fmt.F(Y) + " Z:" + Fmt.F(Z) + " W:" + Fmt.F(W) + "}"; }
    }

    public struct Matrix : IEquatable<Matrix>
    {
        public float M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44;

        public Matrix(float m11, float m12, float m13, float m14, float m21, float m22, float m23, float m24,
                      float m31, float m32, float m33, float m34, float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14; M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34; M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        // System.Numerics.Matrix4x4 uses the same row-vector layout, so the fields map one to one.
        internal N.Matrix4x4 ToN()
        {
            return new N.Matrix4x4(M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44);
        }
        internal static Matrix From(N.Matrix4x4 m)
        {
            return new Matrix(m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24, m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44);
        }

        public static Matrix Identity { get { return From(N.Matrix4x4.Identity); } }

        public Vector3 Translation
        {
            get { return new Vector3(M41, M42, M43); }
            set { M41 = value.X; M42 = value.Y; M43 = value.Z; }
        }
        public Vector3 Right { get { return new Vector3(M11, M12, M13); } set { M11 = value.X; M12 = value.Y; M13 = value.Z; } }
        public Vector3 Left { get { return -Right; } set { Right = -value; } }
        public Vector3 Up { get { return new Vector3(M21, M22, M23); } set { M21 = value.X; M22 = value.Y; M23 = value.Z; } }
        public Vector3 Down { get { return -Up; } set { Up = -value; } }
        public Vector3 Backward { get { return new Vector3(M31, M32, M33); } set { M31 = value.X; M32 = value.Y; M33 = value.Z; } }
        public Vector3 Forward { get { return -Backward; } set { Backward = -value; } }

        public static Matrix CreateTranslation(Vector3 p) { return CreateTranslation(p.X, p.Y, p.Z); }
        public static Matrix CreateTranslation(float x, float y, float z) { return From(N.Matrix4x4.CreateTranslation(x, y, z)); }
        public static Matrix CreateScale(float s) { return CreateScale(s, s, s); }
        public static void CreateScale(float s, out Matrix result) { result = CreateScale(s); }
        public static Matrix CreateScale(float x, float y, float z) { return From(N.Matrix4x4.CreateScale(x, y, z)); }
        public static Matrix CreateScale(Vector3 s) { return CreateScale(s.X, s.Y, s.Z); }
        public static Matrix CreateRotationX(float r) { return From(N.Matrix4x4.CreateRotationX(r)); }
        public static Matrix CreateRotationY(float r) { return From(N.Matrix4x4.CreateRotationY(r)); }
        public static Matrix CreateRotationZ(float r) { return From(N.Matrix4x4.CreateRotationZ(r)); }
        public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll)
        {
            return From(N.Matrix4x4.CreateFromYawPitchRoll(yaw, pitch, roll));
        }
        public static Matrix CreateFromAxisAngle(Vector3 axis, float angle) { return From(N.Matrix4x4.CreateFromAxisAngle(axis.ToN(), angle)); }
        public static void CreateFromAxisAngle(ref Vector3 axis, float angle, out Matrix result) { result = CreateFromAxisAngle(axis, angle); }
        public static Matrix CreateBillboard(Vector3 objectPosition, Vector3 cameraPosition, Vector3 cameraUpVector, Vector3? cameraForwardVector)
        {
            Vector3 fwd = cameraForwardVector ?? Vector3.Forward;
            return From(N.Matrix4x4.CreateBillboard(objectPosition.ToN(), cameraPosition.ToN(), cameraUpVector.ToN(), fwd.ToN()));
        }
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            return From(N.Matrix4x4.CreateLookAt(cameraPosition.ToN(), cameraTarget.ToN(), cameraUpVector.ToN()));
        }
        public static void CreateLookAt(ref Vector3 cameraPosition, ref Vector3 cameraTarget, ref Vector3 cameraUpVector, out Matrix result)
        {
            result = CreateLookAt(cameraPosition, cameraTarget, cameraUpVector);
        }
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlane, float farPlane)
        {
            return From(N.Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlane, farPlane));
        }
        public static void CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlane, float farPlane, out Matrix result)
        {
            result = CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlane, farPlane);
        }
        public static Matrix CreateOrthographicOffCenter(float left, float right, float bottom, float top, float zNear, float zFar)
        {
            return From(N.Matrix4x4.CreateOrthographicOffCenter(left, right, bottom, top, zNear, zFar));
        }
        public static Matrix Multiply(Matrix a, Matrix b) { return a * b; }
        public static void Multiply(ref Matrix a, ref Matrix b, out Matrix result) { result = a * b; }

        public static Matrix operator *(Matrix a, Matrix b) { return From(a.ToN() * b.ToN()); }
        public static Matrix operator *(Matrix a, float s) { return From(a.ToN() * s); }
        public static Matrix operator +(Matrix a, Matrix b) { return From(a.ToN() + b.ToN()); }
        public static Matrix operator -(Matrix a, Matrix b) { return From(a.ToN() - b.ToN()); }
        public static bool operator ==(Matrix a, Matrix b) { return a.ToN() == b.ToN(); }
        public static bool operator !=(Matrix a, Matrix b) { return !(a == b); }
        public bool Equals(Matrix o) { return ToN().Equals(o.ToN()); }
        public override bool Equals(object obj) { return obj is Matrix m && Equals(m); }
        public override int GetHashCode() { return ToN().GetHashCode(); }
        public override string ToString()
        {
            return "{ {M11:" + Fmt.F(M11) + " M12:" + Fmt.F(M12) + " M13:" + Fmt.F(M13) + " M14:" + Fmt.F(M14) + "} " +
                   "{M21:" + Fmt.F(M21) + " M22:" + Fmt.F(M22) + " M23:" + Fmt.F(M23) + " M24:" + Fmt.F(M24) + "} " +
                   "{M31:" + Fmt.F(M31) + " M32:" + Fmt.F(M32) + " M33:" + Fmt.F(M33) + " M34:" + Fmt.F(M34) + "} " +
                   "{M41:" + Fmt.F(M41) + " M42:" + Fmt.F(M42) + " M43:" + Fmt.F(M43) + " M44:" + Fmt.F(M44) + "} }";
        }
    }

    public struct BoundingSphere : IEquatable<BoundingSphere>
    {
        public Vector3 Center;
        public float Radius;
        public BoundingSphere(Vector3 center, float radius) { Center = center; Radius = radius; }

        // Inside gives Contains, outside Disjoint, and only a point exactly on the surface Intersects.
        public ContainmentType Contains(Vector3 point)
        {
            float d2 = Vector3.DistanceSquared(point, Center), r2 = Radius * Radius;
            return d2 < r2 ? ContainmentType.Contains : d2 > r2 ? ContainmentType.Disjoint : ContainmentType.Intersects;
        }
        public ContainmentType Contains(BoundingSphere sphere)
        {
            float d = Vector3.Distance(Center, sphere.Center);
            if (d > Radius + sphere.Radius) return ContainmentType.Disjoint;
            if (d <= Radius - sphere.Radius) return ContainmentType.Contains;
            return ContainmentType.Intersects;
        }
        public bool Intersects(BoundingSphere sphere)
        {
            float r = Radius + sphere.Radius;
            return Vector3.DistanceSquared(Center, sphere.Center) <= r * r;
        }
        public static bool operator ==(BoundingSphere a, BoundingSphere b) { return a.Center == b.Center && a.Radius == b.Radius; }
        public static bool operator !=(BoundingSphere a, BoundingSphere b) { return !(a == b); }
        public bool Equals(BoundingSphere o) { return Center.Equals(o.Center) && Radius.Equals(o.Radius); }
        public override bool Equals(object obj) { return obj is BoundingSphere s && Equals(s); }
        public override int GetHashCode() { return HashCode.Combine(Center, Radius); }
        public override string ToString() { return "{Center:" + Center + " Radius:" + Fmt.F(Radius) + "}"; }
    }
}
