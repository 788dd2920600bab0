/*
 * Geometric queries used by the renderer. Triangle overlap first rejects pairs by per-axis
 * coordinate ranges, then runs tri_tri_intersect on float[3] copies, which hands coplanar pairs to
 * coplanar_tri_tri and its 2D edge and point tests. Ray hits go through RayTriangleIntersect. The
 * camera path moves a world ray into each entity's object space, filters by bounding boxes, and
 * keeps the nearest triangle hit across all entities through ref parameters shared between calls.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Torridex.Renderer
{
    public static class ManagerExtensionMethods
    {
        #region 求交集
        #region 辅助函数
        /// <summary>
        /// Writes the smallest and largest of the three values into min and max; their incoming
        /// values are ignored, since both start from x0.
        /// </summary>
        internal static /*inline*/ void FIND_MIN_MAX(float x0, float x1, float x2,
                             ref float min, ref float max)
        {
            min = max = x0;
            if (x1 < min) min = x1;
            if (x1 > max) max = x1;
            if (x2 < min) min = x2;
            if (x2 > max) max = x2;
        }
        /// <summary>
        /// True only when all three values are non-zero and share a sign, because each product with
        /// d0 must be strictly positive; e.g. (2, 3, 1) gives true, while (2, 0, 1) gives false
        /// since a vertex on the plane may still touch the other triangle.
        /// </summary>
        internal static /*inline*/ bool SAMESIGN012(float d0, float d1, float d2)
        {
            return d0 * d1 > 0.0f && d0 * d2 > 0.0f;
        }
        /// <summary>
        /// True when d2 lies on the other side of zero from d0 and d1, with zeros allowed on one
        /// side only; e.g. (1, 0, -2) gives true and (0, 0, 0) gives false. tri_tri_intersect uses
        /// it to find the vertex that sits alone on its side of the other plane.
        /// </summary>
        internal static /*inline*/ bool SIGN01_DIF_SIGN2(float d0, float d1, float d2)
        {
            return ((d0 >= 0f && d1 >= 0f && d2 < 0f) ||
                        (d0 <= 0f && d1 <= 0f && d2 > 0f) ||
                        (d0 > 0f && d1 > 0f && d2 <= 0f) ||
                        (d0 < 0f && d1 < 0f && d2 >= 0f));
        }
        /// <summary>
        /// In the 2D projection chosen by i0 and i1, tests segment V0–V1 against the edges U0–U1,
        /// U1–U2 and U2–U0 and returns true on the first crossing. f is the 2D cross product of the
        /// two directions, and d_ and e are the crossing parameters scaled by f, so a crossing
        /// needs both between 0 and f; f = 0 (parallel edges) never counts.
        /// </summary>
        internal static /*inline*/ bool EDGE_AGAINST_TRI_EDGES(float[] V0, float[] V1, float[] U0, float[] U1, float[] U2,
                                int i0, int i1)
        {
            float Ax = V1[i0] - V0[i0];
            float Ay = V1[i1] - V0[i1];

            float Bx_ = U0[i0] - U1[i0];
            float By_ = U0[i1] - U1[i1];
            float Cx = V0[i0] - U0[i0];
            float Cy = V0[i1] - U0[i1];

            float f = Ay * Bx_ - Ax * By_;
            float d_ = By_ * Cx - Bx_ * Cy;
            if ((f > 0f && d_ >= 0f && d_ <= f) ||
                (f < 0f && d_ <= 0f && d_ >= f))
            {
                float e = Ax * Cy - Ay * Cx;
                if (f > 0f)
                {
                    if (e >= 0f && e <= f) return true;
                }
                else
                {
                    if (e <= 0f && e >= f) return true;
                }
            }

            Bx_ = U1[i0] - U2[i0];
            By_ = U1[i1] - U2[i1];
            Cx = V0[i0] - U1[i0];
            Cy = V0[i1] - U1[i1];
            f = Ay * Bx_ - Ax * By_;
            d_ = By_ * Cx - Bx_ * Cy;
            if ((f > 0f && d_ >= 0f && d_ <= f) ||
                (f < 0f && d_ <= 0f && d_ >= f))
            {
                float e = Ax * Cy - Ay * Cx;
                if (f > 0f)
                {
                    if (e >= 0f && e <= f) return true;
                }
                else
                {
                    if (e <= 0f && e >= f) return true;
                }
            }

            Bx_ = U2[i0] - U0[i0];
            By_ = U2[i1] - U0[i1];
            Cx = V0[i0] - U2[i0];
            Cy = V0[i1] - U2[i1];
            f = Ay * Bx_ - Ax * By_;
            d_ = By_ * Cx - Bx_ * Cy;
            if ((f > 0f && d_ >= 0f && d_ <= f) ||
                (f < 0f && d_ <= 0f && d_ >= f))
            {
                float e = Ax * Cy - Ay * Cx;
                if (f > 0f)
                {
                    if (e >= 0f && e <= f) return true;
                }
                else
                {
                    if (e <= 0f && e >= f) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each block builds the 2D line through one edge of U0, U1, U2 as a*x + b*y + c = 0 and
        /// evaluates it at V0. V0 counts as inside only when all three values are non-zero and
        /// share a sign, so a point exactly on an edge returns false.
        /// </summary>
        internal static /*inline*/ bool POINT_IN_TRI(float[] V0, float[] U0, float[] U1, float[] U2,
                          int i0, int i1)
        {
            float a = U1[i1] - U0[i1];
            float b = -(U1[i0] - U0[i0]);
            float c = -a * U0[i0] - b * U0[i1];
            float d0 = a * V0[i0] + b * V0[i1] + c;

            a = U2[i1] - U1[i1];
            b = -(U2[i0] - U1[i0]);
            c = -a * U1[i0] - b * U1[i1];
            float d1 = a * V0[i0] + b * V0[i1] + c;

            a = U0[i1] - U2[i1];
            b = -(U0[i0] - U2[i0]);
            c = -a * U2[i0] - b * U2[i1];
            float d2 = a * V0[i0] + b * V0[i1] + c;
            if (d0 * d1 > 0.0)
            {
                if (d0 * d2 > 0.0) return true;
            }
            return false;
        }
        internal static /*inline*/ bool coplanar_tri_tri(float[] N, float[] V0, float[] V1, float[] V2,
                                             float[] U0, float[] U1, float[] U2)
        {
            float[] A = new float[3];
            short i0, i1;
            /* first project onto an axis-aligned plane, that maximizes the area */
            /* of the triangles, compute indices: i0,i1. */
            A[0] = Math.Abs(N[0]);
            A[1] = Math.Abs(N[1]);
            A[2] = Math.Abs(N[2]);
            // E.g. N = (0, 0, 5) reaches the inner else with A[2] greatest, giving i0 = 0 and i1 =
            // 1, so X and Y are compared.
            if (A[0] > A[1])
            {
                if (A[0] > A[2])
                {
                    i0 = 1;      /* A[0] is greatest */
                    i1 = 2;
                }
                else
                {
                    i0 = 0;      /* A[2] is greatest */
                    i1 = 1;
                }
            }
            else   /* A[0]<=A[1] */
            {
                if (A[2] > A[1])
                {
                    i0 = 0;      /* A[2] is greatest */
                    i1 = 1;
                }
                else
                {
                    i0 = 0;      /* A[1] is greatest */
                    i1 = 2;
                }
            }

            /* test all edges of triangle 1 against the edges of triangle 2 */
            if (EDGE_AGAINST_TRI_EDGES(V0, V1, U0, U1, U2, i0, i1)) return true;
            if (EDGE_AGAINST_TRI_EDGES(V1, V2, U0, U1, U2, i0, i1)) return true;
            if (EDGE_AGAINST_TRI_EDGES(V2, V0, U0, U1, U2, i0, i1)) return true;

            /* finally, test if tri1 is totally contained in tri2 or vice versa */
            if (POINT_IN_TRI(V0, U0, U1, U2, i0, i1)) return true;
            // A single vertex of each triangle is enough here: once no edges cross, the coplanar
            // triangles are either apart or one holds the other entirely.
            if (POINT_IN_TRI(U0, V0, V1, V2, i0, i1)) return true;

            return false;
        }

        /// <summary>
        /// SUB, ADD and CROSS write into a caller-supplied three-element dest array, so
        /// tri_tri_intersect can reuse its scratch arrays for every step.
        /// </summary>
        internal static void /*inline*/ SUB(float[] dest, float[] v1, float[] v2) 
        { 
        	dest[0]=v1[0]-v2[0]; 
        	dest[1]=v1[1]-v2[1];
        	dest[2]=v1[2]-v2[2]; 
        }

        internal static void /*inline*/ ADD(float[] dest, float[] v1, float[] v2) 
        { 
        	dest[0]=v1[0]+v2[0]; 
        	dest[1]=v1[1]+v2[1]; 
        	dest[2]=v1[2]+v2[2]; 
        }

        internal static float /*inline*/ DOT(float[] v1, float[] v2) 
        { 
        	return v1[0]*v2[0]+v1[1]*v2[1]+v1[2]*v2[2]; 
        }

        /// <summary>
        /// dest must be a different array from v1 and v2, because dest[0] is written before v1 and
        /// v2 are read for the later components.
        /// </summary>
        internal static void /*inline*/ CROSS(float[] dest, float[] v1, float[] v2) 
        { 
        	dest[0]=v1[1]*v2[2]-v1[2]*v2[1]; 
        	dest[1]=v1[2]*v2[0]-v1[0]*v2[2]; 
        	dest[2]=v1[0]*v2[1]-v1[1]*v2[0]; 
        }
        #endregion

        /*    Triangle/triangle intersection test routine
        *
        * parameters: vertices of triangle 1: V0,V1,V2
        *             vertices of triangle 2: U0,U1,U2
        * result    : returns true if the triangles intersects, false otherwise
        */
        internal static bool tri_tri_intersect(float[] V0, float[] V1, float[] V2,
                       float[] U0, float[] U1, float[] U2)
        {
            // float.Epsilon is the smallest positive float, so the zeroing checks below only
            // change values that are already zero, and the interval tests compare against
            // essentially zero.
            float epsilon = float.Epsilon;

            float[] E1 = new float[3];
            float[] E2 = new float[3];
            float[] N1 = new float[3];
            float[] N2 = new float[3];
            float[] diff = new float[3];
            float[] N = new float[3];

            /* compute plane equation of triangle(U0,U1,U2) */
            SUB(E1, U1, U0);
            SUB(E2, U2, U0);
            CROSS(N1, E1, E2);
            // d1 makes N1·X + d1 zero for every point X on the plane of U0, U1, U2; N1 is not
            // normalized, so the distances below are signed but scaled by its length.
            float d1 = -DOT(N1, U0);
            /* plane equation 1: N1.X+d1=0 */

            /* put V0,V1,V2 into plane equation 1 to compute signed distances to the plane*/
            float dv0 = DOT(N1, V0) + d1;
            float dv1 = DOT(N1, V1) + d1;
            float dv2 = DOT(N1, V2) + d1;

            /* coplanarity robustness check */
            if (Math.Abs(dv0) < epsilon) dv0 = 0.0f;
            if (Math.Abs(dv1) < epsilon) dv1 = 0.0f;
            if (Math.Abs(dv2) < epsilon) dv2 = 0.0f;

            if (SAMESIGN012(dv0, dv1, dv2)) /* same sign on all of them + not equal 0 ? */
                return false;                /* no intersection occurs */

            /* compute plane of triangle (V0,V1,V2) */
            SUB(E1, V1, V0);
            SUB(E2, V2, V0);
            CROSS(N2, E1, E2);
            float d2 = -DOT(N2, V0);
            /* plane equation 2: N2.X+d2=0 */

            /* put U0,U1,U2 into plane equation 2 */
            float du0 = DOT(N2, U0) + d2;
            float du1 = DOT(N2, U1) + d2;
            float du2 = DOT(N2, U2) + d2;

            if (Math.Abs(du0) < epsilon) du0 = 0.0f;
            if (Math.Abs(du1) < epsilon) du1 = 0.0f;
            if (Math.Abs(du2) < epsilon) du2 = 0.0f;

            // Both planes are checked, because a triangle can straddle the other's plane while the
            // other stays wholly on one side of its own.
            if (SAMESIGN012(du0, du1, du2)) /* same sign on all of them + not equal 0 ? */
                return false;                /* no intersection occurs */

            /* the triangles are coplanar */
            if (dv0 == 0f && dv1 == 0f && dv2 == 0f)
                return coplanar_tri_tri(N1, V0, V1, V2, U0, U1, U2);

            /* permute the vertices so that the first one lies alone on its side of the other plane */
            float[] _U0, _U1, _U2, _V0, _V1, _V2;
            float sv0, sv1, su0, su1;
            // Afterwards _V0 is the vertex alone on its side of the U plane, and sv0, sv1 are the
            // distances of _V0 and _V1, with the cyclic order V0→V1→V2 kept. Cases the first two
            // tests reject, such as distances (0, 0, 1), take the last branch with V2 first.
            if (SIGN01_DIF_SIGN2(dv1, dv2, dv0))
            {
                _V0 = V0; _V1 = V1; _V2 = V2;
                sv0 = dv0; sv1 = dv1;
            }
            else if (SIGN01_DIF_SIGN2(dv2, dv0, dv1))
            {
                _V0 = V1; _V1 = V2; _V2 = V0;
                sv0 = dv1; sv1 = dv2;
            }
            else
            {
                _V0 = V2; _V1 = V0; _V2 = V1;
                sv0 = dv2; sv1 = dv0;
            }

            if (SIGN01_DIF_SIGN2(du1, du2, du0))
            {
                _U0 = U0; _U1 = U1; _U2 = U2;
                su0 = du0; su1 = du1;
            }
            else if (SIGN01_DIF_SIGN2(du2, du0, du1))
            {
                _U0 = U1; _U1 = U2; _U2 = U0;
                su0 = du1; su1 = du2;
            }
            else
            {
                _U0 = U2; _U1 = U0; _U2 = U1;
                su0 = du2; su1 = du0;
            }

            /* test the intervals on the line of intersection */
            float alpha, beta;
            // The signs of su0, su1, sv0 and sv1 choose which edge of each triangle to pair. alpha
            // and beta are triple products of those edges with the offset _U0 − _V0. Their signs
            // show whether the segments in which each triangle crosses the other's plane overlap
            // on the planes' common line, and either one past epsilon separates the triangles.
            if (su0 >= 0f && su1 <= 0f)
            {
                if (sv0 >= 0f && sv1 <= 0f)
                {
                    SUB(E1, _V0, _V2);
                    SUB(E2, _U0, _U2);
                    CROSS(N, E1, E2);
                    SUB(diff, _U0, _V0);
                    alpha = DOT(N, diff);
                    if (alpha > epsilon) return false;

                    SUB(E1, _V1, _V0);
                    SUB(E2, _U1, _U0);
                    CROSS(N, E1, E2);
                    SUB(diff, _U0, _V0);
                    beta = DOT(N, diff);
                    if (beta < -epsilon) return false;
                }
                else
                {
                    SUB(E1, _V1, _V0);
                    SUB(E2, _U0, _U2);
                    CROSS(N, E1, E2);
                    SUB(diff, _U0, _V0);
                    alpha = DOT(N, diff);
                    if (alpha > epsilon) return false;

                    SUB(E1, _V0, _V2);
                    SUB(E2, _U1, _U0);
                    CROSS(N, E1, E2);
                    SUB(diff, _U0, _V0);
                    beta = DOT(N, diff);
                    if (beta < -epsilon) return false;
                }
            }
            else
            {
                if (sv0 >= 0f && sv1 <= 0f)
                {
                    SUB(E1, _V0, _V2);
                    SUB(E2, _U1, _U0);
                    CROSS(N, E1, E2);
                    SUB(diff, _U0, _V0);
                    beta = DOT(N, diff);
                    if (beta > epsilon) return false;

                    SUB(E1, _V1, _V0);
                    SUB(E2, _U0, _U2);
                    CROSS(N, E1, E2);
                    SUB(diff, _U0, _V0);
                    alpha = DOT(N, diff);
                    if (alpha < -epsilon) return false;
                }
                else
                {
                    SUB(E1, _V1, _V0);
                    SUB(E2, _U1, _U0);
                    CROSS(N, E1, E2);
                    SUB(diff, _U0, _V0);
                    beta = DOT(N, diff);
                    if (beta > epsilon) return false;

                    SUB(E1, _V0, _V2);
                    SUB(E2, _U0, _U2);
                    CROSS(N, E1, E2);
                    SUB(diff, _U0, _V0);
                    alpha = DOT(N, diff);
                    if (alpha < -epsilon) return false;
                }
            }
            // Both interval tests passed, so the segments overlap, including when they only meet
            // at an end.
            return true;
        }

        /// <summary>
        /// First rejects pairs whose coordinate ranges cannot overlap, which needs no cross
        /// products, then copies the vertices into float[3] arrays for tri_tri_intersect.
        /// </summary>
        public static bool Intersects(this Triangle triangle0, Triangle triangle1)
        {
            #region 排除空间一定不相交的情况
            // On each axis, if every vertex of triangle1 is above triangle0's maximum or every one
            // is below its minimum, they are apart; e.g. X ranges 0..1 and 2..3 return false at
            // once, while touching ranges fall through to the full test.
            float maxX0 = Math.Max(Math.Max(triangle0.Vertex0.X, triangle0.Vertex1.X), triangle0.Vertex2.X);
            float minX0 = Math.Min(Math.Min(triangle0.Vertex0.X, triangle0.Vertex1.X), triangle0.Vertex2.X);
            if (triangle1.Vertex0.X > maxX0 && triangle1.Vertex1.X > maxX0 && triangle1.Vertex2.X > maxX0) return false;
            if (triangle1.Vertex0.X < minX0 && triangle1.Vertex1.X < minX0 && triangle1.Vertex2.X < minX0) return false;
            float maxY0 = Math.Max(Math.Max(triangle0.Vertex0.Y, triangle0.Vertex1.Y), triangle0.Vertex2.Y);
            float minY0 = Math.Min(Math.Min(triangle0.Vertex0.Y, triangle0.Vertex1.Y), triangle0.Vertex2.Y);
            if (triangle1.Vertex0.Y > maxY0 && triangle1.Vertex1.Y > maxY0 && triangle1.Vertex2.Y > maxY0) return false;
            if (triangle1.Vertex0.Y < minY0 && triangle1.Vertex1.Y < minY0 && triangle1.Vertex2.Y < minY0) return false;
            float maxZ0 = Math.Max(Math.Max(triangle0.Vertex0.Z, triangle0.Vertex1.Z), triangle0.Vertex2.Z);
            float minZ0 = Math.Min(Math.Min(triangle0.Vertex0.Z, triangle0.Vertex1.Z), triangle0.Vertex2.Z);
            if (triangle1.Vertex0.Z > maxZ0 && triangle1.Vertex1.Z > maxZ0 && triangle1.Vertex2.Z > maxZ0) return false;
            if (triangle1.Vertex0.Z < minZ0 && triangle1.Vertex1.Z < minZ0 && triangle1.Vertex2.Z < minZ0) return false;
            #endregion

            float[] V0 = new float[] { triangle0.Vertex0.X, triangle0.Vertex0.Y, triangle0.Vertex0.Z };
            float[] V1 = new float[] { triangle0.Vertex1.X, triangle0.Vertex1.Y, triangle0.Vertex1.Z };
            float[] V2 = new float[] { triangle0.Vertex2.X, triangle0.Vertex2.Y, triangle0.Vertex2.Z };
            float[] U0 = new float[] { triangle1.Vertex0.X, triangle1.Vertex0.Y, triangle1.Vertex0.Z };
            float[] U1 = new float[] { triangle1.Vertex1.X, triangle1.Vertex1.Y, triangle1.Vertex1.Z };
            float[] U2 = new float[] { triangle1.Vertex2.X, triangle1.Vertex2.Y, triangle1.Vertex2.Z };

            return tri_tri_intersect(V0, V1, V2, U0, U1, U2);
        }
        #endregion

        #region 射线
        /// <summary>
        /// Solves rayOrigin + t*rayDirection = (1 − u − v)*vert0 + u*vert1 + v*vert2 with
        /// determinants built from cross products, returning true with t, u, v for a hit in front
        /// of the origin.
        /// </summary>
        internal static bool RayTriangleIntersect(Vector3 rayOrigin, Vector3 rayDirection,
            Vector3 vert0, Vector3 vert1, Vector3 vert2,
            out float t, out float u, out float v)
        {
            const float Epsilon = 0.00001f;

            t = 0;
            u = 0;
            v = 0;

            var edge1 = vert1 - vert0;
            var edge2 = vert2 - vert0;

            var pvec = Vector3.Cross(rayDirection, edge2);

            float det = Vector3.Dot(edge1, pvec);

            // Only det ≤ −Epsilon passes, so rays nearly parallel to the triangle are rejected,
            // and so are triangles whose vert0→vert1→vert2 order gives a positive determinant;
            // which side passes depends on the vertex order callers pass in.
            if (det > -Epsilon)
                return false;

            float invDet = 1f / det;

            var tvec = rayOrigin - vert0;

            // u and v are accepted up to 0.0001 outside their range, so rays grazing an edge still
            // register; on these early returns u or v may hold a computed value rather than 0.
            u = Vector3.Dot(tvec, pvec) * invDet;
            if (u < -0.0001f || u > 1.0001f)
                return false;

            var qvec = Vector3.Cross(tvec, edge1);
            v = Vector3.Dot(rayDirection, qvec) * invDet;
            if (v < -0.0001f || u + v > 1.0001f)
                return false;

            t = Vector3.Dot(edge2, qvec) * invDet;

            // t is measured in units of rayDirection's length; zero or negative t means the
            // triangle is at or behind the origin.
            if (t <= 0)
                return false;

            return true;
        }

        /// <summary>
        /// The vertices are passed as vertex0, vertex2, vertex1, so the determinant sign test
        /// accepts triangles wound opposite to their stored order; distance is t and stays null on
        /// a miss.
        /// </summary>
        public static bool Intersects(this Ray ray, Triangle triangle, out float? distance)
        {
            distance = null;
            var vertex0 = triangle.Vertex0;
            var vertex2 = triangle.Vertex2;
            var vertex1 = triangle.Vertex1;

            float t, u, v;
            if (RayTriangleIntersect(ray.Position, ray.Direction,
                vertex0, vertex2, vertex1, out t, out u, out v))
            {
                distance = t;
                return true;
            }

            return false;
        }

        public static bool Intersects(this Ray ray, Triangle triangle, out float? distance, out Vector3? position)
        {
            distance = null;
            position = null;
            var vertex0 = triangle.Vertex0;
            var vertex2 = triangle.Vertex2;
            var vertex1 = triangle.Vertex1;

            float t, u, v;
            if (RayTriangleIntersect(ray.Position, ray.Direction,
                vertex0, vertex2, vertex1, out t, out u, out v))
            {
                distance = t;
                // The weights follow the swapped order, so u belongs to vertex2 and v to vertex1;
                // e.g. u = 0.25 and v = 0.25 give 0.5 of vertex0 plus 0.25 of each other vertex.
                position = (1 - u - v) * vertex0 + u * vertex2 + v * vertex1;
                return true;
            }

            return false;
        }
        #endregion

        public static SpaceBound GetSpaceBound(this EntityManager entityManager, Vector3 startPosition, Vector3 endPosition)
        {
            var startCell = SpaceCell.FromPosition(startPosition, entityManager.Description);
            var endCell = SpaceCell.FromPosition(endPosition, entityManager.Description);
            return SpaceBound.FromCell(startCell, endCell);
        }

        /// <summary>
        /// Inverts the entity's transform to move the ray into object space. The direction uses
        /// TransformNormal, so translation is ignored, and it is not renormalized, so a scaled
        /// transform changes the units of later hit distances.
        /// </summary>
        public static Ray GetObjectSpaceRay(this Ray ray, Matrix transform)
        {
            var reverseTransform = Matrix.Invert(transform);

            Vector3 transformedDirection = Vector3.TransformNormal(ray.Direction, reverseTransform);
            Vector3 transformedPosition = Vector3.Transform(ray.Position, reverseTransform);

            return new Ray(transformedPosition, transformedDirection);
        }

        /// <summary>
        /// Updates the shared nearest distance and obstacle in place. Triangles are tested only if
        /// the object-space ray hits a box in AabbList, and the break after the first such box
        /// means the triangle list is tested at most once.
        /// </summary>
        public static void CollisionDetect(Entity entity, ref Ray ray, ref float? spacing, ref Entity obstacle)
        {
            //- 是否参与碰撞检测 -//
            if ((entity.CollisionDetectionType & CollisionDetectionType.Camera) != CollisionDetectionType.Camera) return;

            //- 转换射线到模型空间 -//
            var objectSpaceRay = ray.GetObjectSpaceRay(entity.Transform);
            //- 碰撞检测 -//
            var reducedModelData = entity.ReducedModelData;
            foreach (var bound in reducedModelData.AabbList)
            {
                var aabbSpacing = objectSpaceRay.Intersects(bound);
                if (!aabbSpacing.HasValue) continue;

                foreach (var triangle in reducedModelData.TriangleList)
                {
                    float? triangleSpacing = null;
                    var hasValue = objectSpaceRay.Intersects(triangle, out triangleSpacing);
                    if (!hasValue) continue;

                    // spacing holds the smallest hit across every call that shares it; since it
                    // was just set to the minimum, equality means this triangle is the new or
                    // equal nearest, and the entity becomes the obstacle. Distances are in each
                    // entity's own object space.
                    spacing = !spacing.HasValue ? triangleSpacing : MathHelper.Min(spacing.Value, triangleSpacing.Value);
                    if (spacing.Value == triangleSpacing.Value) obstacle = entity;
                }

                break;
            }
        }

        /// <summary>
        /// Casts a ray from the camera target toward the camera position and tests every entity in
        /// every cell of every manager in camera.Owner.Emcd; the result's distance and entity are
        /// both null when nothing is hit.
        /// </summary>
        public static CameraCollisionDetectionResult CollisionDetect(this Camera camera)
        {
            float? spacing = null;
            Entity obstacle = null;

            var target = camera.Target;
            var direction = camera.Position - camera.Target;
            direction.Normalize();
            var ray = new Ray(target, direction);

            foreach (var entityManager in camera.Owner.Emcd.Values)
            {
                foreach (var cell in entityManager.Space.Cells.Values)
                {
                    foreach (var entity in cell)
                    {
                        CollisionDetect(entity, ref ray, ref spacing, ref obstacle);
                    }
                }
            }

            return new CameraCollisionDetectionResult() { Spacing = spacing, Obstacle = obstacle };
        }
    }
}
