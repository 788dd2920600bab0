using Microsoft.Xna.Framework;

namespace Torridex.Renderer
{
    /// <summary>
    /// Describes the corners of a plane by using three points. 
    /// </summary>
    public struct Triangle
    {
        /// <summary>
        /// First point.
        /// </summary>
        public Vector3 Vertex0;

        /// <summary>
        /// Second point.
        /// </summary>
        public Vector3 Vertex1;

        /// <summary>
        /// Third point.
        /// </summary>
        public Vector3 Vertex2;

        /// <summary>
        /// Create normal of three corners
        /// </summary>
        public Vector3 Normal
        {
            get
            {
                // The winding order sets the direction: swapping Vertex1 and Vertex2 flips the
                // normal. For corners (0,0,0), (1,0,0), (0,1,0) the cross product is (0,0,1).
                Vector3 normal = Vector3.Cross(Vertex1 - Vertex0, Vertex2 - Vertex0);
                // A zero-length cross product divides by zero here, giving NaN components rather
                // than an exception; IsNaN relies on this.
                normal.Normalize();
                return normal;
            }
        }

        /// <summary>
        /// Create new object with all corners at the origin
        /// </summary>
        public static Triangle Zero
        {
            get
            {
                // Degenerate by construction, so its Normal is NaN.
                return new Triangle(Vector3.Zero,Vector3.Zero,Vector3.Zero);
            }
        }

        /// <summary>
        /// Check if the normal of the triangle is Not a Number.
        /// </summary>
        /// <param name="triangle">Triangle to check.</param>
        /// <returns>Reults of the check</returns>
        public static bool IsNaN(Triangle triangle)
        {
            // Normal is recomputed for each component read, so this does the cross product and
            // normalization up to three times; NaN appears when the corners are coincident or
            // collinear, since the zero-length cross product is divided by its own length.
            return (float.IsNaN(triangle.Normal.X) ||
                    float.IsNaN(triangle.Normal.Y) ||
                    float.IsNaN(triangle.Normal.Z));
        }

        /// <summary>
        /// Construct a triangle from three corners.
        /// </summary>
        /// <param name="vertex1">First corner</param>
        /// <param name="vertex2">Second corner</param>
        /// <param name="vertex3">Third corner</param>
        public Triangle(Vector3 vertex1, Vector3 vertex2, Vector3 vertex3)
        {
            Vertex0 = vertex1;
            Vertex1 = vertex2;
            Vertex2 = vertex3;
        }

        /// <summary>
        /// The triangle with its corners moved by transform.
        /// </summary>
        public static Triangle operator *(Matrix transform, Triangle triangle)
        {
            return triangle.Transform(transform);
        }

        public Triangle Transform(Matrix transform)
        {
            return new Triangle(Vector3.Transform(Vertex0, transform), Vector3.Transform(Vertex1, transform), Vector3.Transform(Vertex2, transform));
        }

        /// <summary>
        /// Whether the triangle's bounds meet the box.
        /// </summary>
        public bool FastIntersect(BoundingBox box)
        {
            return BoundingBox.CreateFromPoints(new[] { Vertex0, Vertex1, Vertex2 }).Intersects(box);
        }

        /// <summary>
        /// Where the ray meets the triangle; null when it does not.
        /// </summary>
        public Vector3? Intersects(Ray ray)
        {
            float? distance;
            Vector3? position;
            ray.Intersects(this, out distance, out position);
            return position;
        }

        /// <summary>
        /// Determines whether the specified Object is equal to the Triangle.
        /// </summary>
        /// <param name="obj">The Object to compare with the Triangle.</param>
        /// <returns>True if the values are equal; False otherwise.</returns>
        public override bool Equals(object obj)
        {
            bool result = false;

            if (obj is Triangle)
            {
                // Routing through the operator keeps Equals and == consistent.
                result = this == (Triangle)obj;
            }

            return result;
        }

        /// <summary>
        /// Get a hash code for this object.
        /// </summary>
        /// <returns>Object’s hash code.</returns>
        public override int GetHashCode()
        {
            // XOR ignores vertex order, so triangles with the same corners in another order share
            // a hash code while still comparing unequal.
            return Vertex0.GetHashCode() ^
                   Vertex1.GetHashCode() ^
                   Vertex2.GetHashCode();
        }

        /// <summary>
        /// Determines whether the two Triangles are equal.
        /// </summary>
        /// <param name="value1">Triangle to compare.</param>
        /// <param name="value2">Triangle to compare.</param>
        /// <returns>True if the objects are equal; False otherwise.</returns>
        public static bool operator ==(Triangle value1, Triangle value2)
        {
            // Exact per-component float comparison with no tolerance, and the corners must match
            // in the same order; a triangle holding NaN coordinates never equals itself.
            return value1.Vertex0 == value2.Vertex0 &&
                   value1.Vertex1 == value2.Vertex1 &&
                   value1.Vertex2 == value2.Vertex2;
        }

        /// <summary>
        /// Determines whether the two Triangle values are not equal.
        /// </summary>
        /// <param name="value1">Triangle to compare.</param>
        /// <param name="value2">Triangle to compare.</param>
        /// <returns>True if the objects are not equal; False otherwise.</returns>
        public static bool operator !=(Triangle value1, Triangle value2)
        {
            return value1.Vertex0 != value2.Vertex0 ||
                   value1.Vertex1 != value2.Vertex1 ||
                   value1.Vertex2 != value2.Vertex2;
        }

        /// <summary>
        /// Get a string describing the Triangle object.
        /// </summary>
        /// <returns>String value.</returns>
        public override string ToString()
        {
            // Each corner uses Vector3's own text form, separated by semicolons.
            return string.Format("{0};{1};{2}", Vertex0, Vertex1, Vertex2);
        }
    }
}
