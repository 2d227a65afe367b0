/*
 * Static geometry and interpolation helpers for world generation. They cover seeded shuffling,
 * squared and plain distances, point-to-line and point-in-polygon tests, barycentric height lookup
 * over a PathStrip, perpendicular vectors, bilinear, smoothstep and cubic blends, and road-aware
 * terrain smoothing. Apart from the read-only direction table for road rotations, the class holds
 * no state, so each call depends only on its arguments.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;

namespace WorldGenerationEngine.Utils
{
    public static class XUtils
    {
        /// <summary>
        /// Swaps from the end of the list downward with indices drawn from a generator seeded by
        /// seed, so the same seed and input list always give the same order.
        /// </summary>
        public static void Shuffle<T>(int seed, ref List<T> list)
        {
            var rand = new RandomNumberGenerator(seed);
            
            int n = list.Count;
            while (n > 1)
            {
                n--;
                // The modulo keeps k in 0..n-1 for any non-negative draw, so position n is always
                // swapped with an earlier slot.
                int k = rand.NextInt(0, n) % n;
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>
        /// These overloads skip the square root, which is enough for comparing distances; the
        /// Vector2i version works in integer arithmetic.
        /// </summary>
        public static float DistanceSqr(Vector3 pointA, Vector3 pointB)
        {
            Vector3 temp = pointA - pointB;
            return temp.x * temp.x + temp.y * temp.y + temp.z * temp.z;
        }

        public static double DistanceSqr(Vector2d pointA, Vector2d pointB)
        {
            double xValueDiff = pointA.x - pointB.x;
            double yValueDiff = pointA.y - pointB.y;
            return xValueDiff * xValueDiff + yValueDiff * yValueDiff;
        }

        public static float DistanceSqr(Vector2 pointA, Vector2 pointB)
        {
            Vector2 temp = pointA - pointB;
            return temp.x * temp.x + temp.y * temp.y;
        }

        public static int DistanceSqr(Vector2i pointA, Vector2i pointB)
        {
            Vector2i temp = pointA - pointB;
            return temp.x * temp.x + temp.y * temp.y;
        }

        public static double Distance(Vector2d pointA, Vector2d pointB)
        {
            double xValueDiff = pointA.x - pointB.x;
            double yValueDiff = pointA.y - pointB.y;
            return System.Math.Sqrt(xValueDiff * xValueDiff + yValueDiff * yValueDiff);
        }

        public static float Sigmoid(float value)
        {
            // Because k stands in for e^value, k / (1 + k) is the logistic curve, so an input of 0
            // gives about 0.5, large positive inputs approach 1 and large negative ones approach
            // 0.
            var k = Exp(value);

            return k / (1.0f + k);
        }

        public static float Exp(double val) {
			// Writes a linear function of val into the upper 32 bits of a double's bit pattern and
			// zeroes the lower half. The exponent field therefore grows in step with val, which
			// makes the result grow roughly exponentially. It is a coarse approximation, not
			// Math.Exp.
			long tmp = (long)(1512775 * val + 1072632447);
			return (float)System.BitConverter.Int64BitsToDouble(tmp << 32);
        }

        public static Vector2 ToVector2(Vector2i input)
        {
            return new Vector2(input.x, input.y);
        }

        /// <summary>
        /// Casting to int truncates toward zero, so (-1.5, 2.7) becomes (-1, 2).
        /// </summary>
        public static Vector2i ToVector2i(Vector2 input)
        {
            return new Vector2i((int) input.x, (int) input.y);
        }

        /// <summary>
        /// The cross product of AB and AC equals |AB| times C's signed distance from line AB, so
        /// squaring it and dividing by |AB| squared gives the squared perpendicular distance. A and
        /// B must differ.
        /// </summary>
        public static double LineToPointSqrDistance2D(Vector2d pointA, Vector2d pointB, Vector2d pointC, bool isSegment)
        {
            double crossProduct = CrossProduct(pointA, pointB, pointC);
            double dist = crossProduct * crossProduct / DistanceSqr(pointA, pointB);
            
            if (isSegment)
            {
                // A positive dot of AB and BC means C lies past B, so the nearest point of the
                // segment is B. Example: A (0,0), B (2,0) and C (3,1) give 2 and return 2.
                if (DotProduct(pointA, pointB, pointC) > 0)
                {
                    return DistanceSqr(pointB, pointC);
                }

                // With the roles swapped, a positive result means C lies before A, so the nearest
                // point is A.
                if (DotProduct(pointB, pointA, pointC) > 0)
                {
                    return DistanceSqr(pointA, pointC);
                }
            }
           
            return Math.Abs(dist);
        }

        public static double LineToPointDistance2D(Vector2d pointA, Vector2d pointB, Vector2d pointC, bool isSegment)
        {
            // This is the same test as the squared version, but the cross product is divided by
            // |AB| once, giving the signed distance directly.
            double crossProduct = CrossProduct(pointA, pointB, pointC) / Distance(pointA, pointB);

            if (isSegment)
            {
                if (DotProduct(pointA, pointB, pointC) > 0)
                {
                    return Distance(pointB, pointC);
                }

                if (DotProduct(pointB, pointA, pointC) > 0)
                {
                    return Distance(pointA, pointC);
                }
            }
            
            return Math.Abs(crossProduct);
        }

        public static float GetPointToLineDistance(Vector2 pointA, Vector2 pointB, Vector2 pointC)
        {
            // Here pointC is the point being measured and pointA to pointB is the segment.
            return (float) LineToPointDistance2D(new Vector2d(pointA), new Vector2d(pointB), new Vector2d(pointC), true);
        }

        /// <summary>
        /// normal is used as the unit direction along the line. a, b and c are the positions of A,
        /// B and the point along it, and pointOnLine is the projection. The early return needs a
        /// not above b, which holds when normal points from A toward B.
        /// </summary>
        public static float GetPointToLineDistanceSqr(Vector2 point, Vector2 pointA, Vector2 pointB, Vector2 normal, out Vector2 pointOnLine)
        {
            var a = Vector2.Dot(normal, pointA);
            var b = Vector2.Dot(normal, pointB);
            var c = Vector2.Dot(normal, point);
            
            pointOnLine = pointA + normal * (c - a);

            var result = 1.0e6f; 
            if (c < a || c > b)
                return result;
            
            // Example: A (0,0), B (4,0), normal (1,0) and point (1,3) give c 1 within 0..4,
            // pointOnLine (1,0) and a result of 9.
            result = DistanceSqr(pointOnLine, point);

            return result;
        }

        public static float GetPointToLineDistance(Vector2 point, Vector2 pointA, Vector2 pointB, out Vector2 pointOnLine)
        {
            // Works out the direction itself. Despite the name, it returns the squared distance
            // through DistanceSqr, exactly like the overload above.
            Vector2 normalOfLine = (pointB - pointA).normalized;

            float a = Vector2.Dot(normalOfLine, pointA);
            float b = Vector2.Dot(normalOfLine, pointB);
            float c = Vector2.Dot(normalOfLine, point);

            pointOnLine = pointA + normalOfLine * (c - a);

            var result = 1.0e6f; // max distance (if not overriden, i.e out of projection)
            if (c < a || c > b)
                return result;
            
            result = DistanceSqr(pointOnLine, point);

            return result;
        }

        /// <summary>
        /// 3D form of the projection test above, with the same 1e6 result when the projection falls
        /// outside A..B.
        /// </summary>
        public static float GetPointToLineDistanceSqr(Vector3 point, Vector3 pointA, Vector3 pointB, Vector3 normal, out Vector3 pointOnLine)
        {
            float a = Vector3.Dot(normal, pointA);
            float b = Vector3.Dot(normal, pointB);

            var c = Vector3.Dot(normal, point);
            pointOnLine = pointA + normal * (c - a);

            var result = 1.0e6f; 
            if (c < a || c > b)
                return result;
            
            result = DistanceSqr(pointOnLine, point);

            return result;
        }

        public static float AngleDir(Vector2 A, Vector2 B)
        {
            // This is the negated 2D cross product of A and B. Example: A (1,0) and B (0,1), a
            // counter-clockwise turn, give -1; a clockwise turn gives a positive value.
            return -A.x * B.y + A.y * B.x;
        }

        /// <summary>
        /// This uses AB and BC, both taken from B, which is the form the segment-end tests above
        /// rely on.
        /// </summary>
        public static double DotProduct(Vector2d pointA, Vector2d pointB, Vector2d pointC)
        {
            Vector2d AB = new Vector2d(pointB.x - pointA.x, pointB.y - pointA.y);
            Vector2d BC = new Vector2d(pointC.x - pointB.x, pointC.y - pointB.y);

            return AB.x * BC.x + AB.y * BC.y;
        }

        public static double CrossProduct(Vector2d pointA, Vector2d pointB, Vector2d pointC)
        {
            Vector2d AB = new Vector2d(pointB.x - pointA.x, pointB.y - pointA.y);
            Vector2d AC = new Vector2d(pointC.x - pointA.x, pointC.y - pointA.y);

            // Twice the signed area of triangle ABC; positive when C is counter-clockwise from AB.
            return AB.x * AC.y - AB.y * AC.x;
        }

        /// <summary>
        /// An even-odd ray test that flips result for each edge crossing the point's row to the
        /// left of the point. An exact vertex match returns true at once, while a point on an edge
        /// can land either way. An empty polygon returns false.
        /// </summary>
        public static bool IsPointInPoly(Vector2 point, Vector2[] poly)
        {
            var result = false;
            int j = poly.Length - 1;

            for (int i = 0; i < poly.Length; i++)
            {
                if (poly[i] == point)
                {
                    result = true;
                    break;
                }

                // This condition only lets through edges whose ends lie on opposite sides of
                // point.y, so the division below never has a zero denominator.
                if (poly[i].y < point.y && poly[j].y >= point.y || poly[j].y < point.y && poly[i].y >= point.y)
                {
                    if (poly[i].x + (point.y - poly[i].y) / (poly[j].y - poly[i].y) * (poly[j].x - poly[i].x) < point.x)
                    {
                        result = !result;
                    }
                }

                j = i;
            }

            return result;
        }

        /// <summary>
        /// Same even-odd test over the x and y of each Vector3; z is ignored.
        /// </summary>
        public static bool IsPointInPoly(Vector2 point, List<Vector3> poly)
        {
            bool result = false;
            var vertCount = poly.Count;
            int prevIdx = vertCount - 1;

            for (int idx = 0; idx < poly.Count; idx++)
            {
                Vector2 pointIdx = new Vector2(poly[idx].x, poly[idx].y);
                Vector2 prev = new Vector2(poly[prevIdx].x, poly[prevIdx].y);

                if (pointIdx == point)
                {
                    result = true;
                    break;
                }

                if (pointIdx.y < point.y && prev.y >= point.y || prev.y < point.y && pointIdx.y >= point.y)
                {
                    if (pointIdx.x + (point.y - pointIdx.y) / (prev.y - pointIdx.y) * (prev.x - pointIdx.x) < point.x)
                    {
                        result = !result;
                    }
                }

                prevIdx = idx;
            }

            return result;
        }

        /// <summary>
        /// Pobranie wysokości na podstawie punktu X.Y oraz siatki trójkątów.
        /// </summary>
        /// <param name="point">Punkt na podstawie którego bedziemy sprawdzać wysokość.</param>
        /// <param name="pathStrip">Siatka trójkątów.</param>
        /// <returns>Wysokość.</returns>
        public static float GetHeightAtPointInPoly(Vector2 point, PathStrip pathStrip)
        {
            // Collects the starting tris index of every triangle whose bounding Rect holds the
            // point, a cheap filter before the exact barycentric test.
            List<int> boundingIndexes = new List<int>();

            // A missing strip or missing bounds yields NaN, the same result as a point outside
            // every triangle.
            if (pathStrip?.bounds == null)
                return float.NaN;

            for (int i = 0; i < pathStrip.bounds.Count; i++)
            {
                if (pathStrip.bounds[i].Contains(point))
                {
                    boundingIndexes.Add(i * 3);
                }
            }

            // Oblicz wysokość na podstawie trójkąta w którym mieści się punkt.
            for (int i = 0; i < boundingIndexes.Count; i ++)
            {
                Vector3 A = pathStrip.verts[pathStrip.tris[boundingIndexes[i]]];
                Vector3 B = pathStrip.verts[pathStrip.tris[boundingIndexes[i] + 1]];
                Vector3 C = pathStrip.verts[pathStrip.tris[boundingIndexes[i] + 2]];

                // The triangle is flattened onto x and z, and height is then read from the y of
                // its vertices.
                Barycentric(point, V3toV2(A), V3toV2(B), V3toV2(C), out float u, out float v, out float w);

                // Here u weights B, v weights C and w weights A. This test includes the edges, and
                // the first matching triangle wins.
                if (u >= 0.0f && v >= 0.0f && u + v <= 1.0f)
                {
                    return A.y * w + B.y * u + C.y * v;
                }
            }

            return float.NaN;
        }

        private static Vector2 V3toV2(Vector3 point)
        {
            // Drops y and maps z onto the Vector2's y, so lookups work in the ground plane.
            return new Vector2(point.x, point.z);
        }

        // Compute barycentric coordinates (u, v, w) for
        // point p with respect to triangle (a, b, c)
        public static void Barycentric(Vector2 p, Vector2 a, Vector2 b, Vector2 c, out float u, out float v, out float w)
        {
            Vector2 v0 = b - a;
            Vector2 v1 = c - a;
            Vector2 v2 = p - a;

            float d00 = Vector2.Dot(v0, v0);
            float d01 = Vector2.Dot(v0, v1);
            float d11 = Vector2.Dot(v1, v1);
            float d20 = Vector2.Dot(v2, v0);
            float d21 = Vector2.Dot(v2, v1);

            // The triangle must not be degenerate, or this denominator is zero. Example: a (0,0),
            // b (2,0), c (0,2) and p (1,0.5) give d00 4, d11 4, d01 0, d20 2 and d21 1, so u is
            // 0.5, v is 0.25 and w is 0.25.
            float invDenom = 1.0f / (d00 * d11 - d01 * d01);
            u = (d11 * d20 - d01 * d21) * invDenom;
            v = (d00 * d21 - d01 * d20) * invDenom;
            w = 1.0f - u - v;
        }

        public static Vector2 GetLineNormalForward(Vector2 pointA, Vector2 pointB)
        {
            Vector2 normalLine = Vector2.zero;

            // This points from B toward A, not from A toward B.
            normalLine = pointA - pointB;
            normalLine.Normalize();
            
            return normalLine;
        }

        public static Vector2 GetLineNormalBackward(Vector2 pointA, Vector2 pointB)
        {
            Vector2 normalLine = GetLineNormalForward(pointA, pointB);
            
            // This swaps the components, a reflection across the diagonal: forward (1,0) gives
            // (0,1).
            return new Vector2(normalLine.y, normalLine.x);
        }
        
        public static Vector2 GetLineNormalRight(Vector2 pointA, Vector2 pointB)
        {
            Vector2 normalLine = GetLineNormalForward(pointA, pointB);
            
            // Rotates the forward direction 90 degrees counter-clockwise: (1,0) becomes (0,1).
            return new Vector2(-normalLine.y, normalLine.x);
        }
        
        public static Vector2 GetLineNormalLeft(Vector2 pointA, Vector2 pointB)
        {
            Vector2 normalLine = GetLineNormalForward(pointA, pointB);
           
            // Rotates the forward direction 90 degrees clockwise: (1,0) becomes (0,-1).
            return new Vector2(normalLine.y, -normalLine.x);
        }

        /// <summary>
        /// These integer and single-vector overloads apply the same rotations to the given vector
        /// directly, without normalising it.
        /// </summary>
        public static Vector2i GetNormalRight(Vector2i pointA)
        {
            return new Vector2i(-pointA.y, pointA.x);
        }

        public static Vector2i GetNormalLeft(Vector2i pointA)
        {
            return new Vector2i(pointA.y, -pointA.x);
        }

        public static Vector2 GetLineNormalRight(Vector2 pointA)
        {
            return new Vector2(-pointA.y, pointA.x);
        }
        
        public static Vector2 GetLineNormalLeft(Vector2 pointA)
        {
            return new Vector2(pointA.y, -pointA.x);
        }

        public static Vector2 GetLineNormalBackward(Vector2 pointA)
        {
            
            return new Vector2(pointA.y, pointA.x);
        }

        public static float QuadLerp(float selfVal, float rightVal, float upRightVal, float upVal, float horizontalPerc, float verticalPerc)
        {
            // Mathf.Lerp clamps verticalPerc by itself, so clamping here makes both weights stay
            // in 0..1. Example: corners 0, 10, 20 and 10 at 0.5 and 0.5 blend to 5 on the bottom
            // row, 15 on the top row and 10 in the middle.
            horizontalPerc = Mathf.Clamp01(horizontalPerc);

            return Mathf.Lerp(Mathf.LerpUnclamped(selfVal, rightVal, horizontalPerc),
                Mathf.LerpUnclamped(upVal, upRightVal, horizontalPerc), verticalPerc);
        }

        public static float QuadSlerp(float selfVal, float rightVal, float upRightVal, float upVal, float horizontalPerc, float verticalPerc)
        {
            // Same corner layout as QuadLerp, but each blend uses an eased rather than a linear
            // weight, so the slope flattens near the cell edges.
            return Mathf.SmoothStep(Mathf.SmoothStep(selfVal, rightVal, Mathf.Clamp01(horizontalPerc)),
                Mathf.SmoothStep(upVal, upRightVal, Mathf.Clamp01(horizontalPerc)), Mathf.Clamp01(verticalPerc));
        }

       public static float InterpolateCubic(float doubleNegativeVal, float negativeVal, float positiveVal, float doublePositiveVal, float normalizedDistFromNegVal)
       {
           // This cubic passes through negativeVal at t 0 and positiveVal at t 1, because a + b +
           // c + d reduces to positiveVal.
           float a = doublePositiveVal - positiveVal - doubleNegativeVal + negativeVal;
           float b = doubleNegativeVal - negativeVal - a;
           float c = positiveVal - doubleNegativeVal;
           float d = negativeVal;
           return (a * (normalizedDistFromNegVal * normalizedDistFromNegVal * normalizedDistFromNegVal) + b*(normalizedDistFromNegVal * normalizedDistFromNegVal) + c * normalizedDistFromNegVal + d);
       }

       public static float InterpolateHermite4pt3oX(float x0, float x1, float x2, float x3, float t)
       {

           //Catmul-Rom Interpolation
           float c0 = x1;
           // The coefficients are evaluated in Horner form below. At t 0 the result is x1; at t 1
           // the terms sum to x2, so the curve runs between the two middle samples.
           float c1 = .5f * (x2 - x0);
           float c2 = x0 - (2.5f * x1) + (2 * x2) - (.5f * x3);
           float c3 = (.5f * (x3 - x0)) + (1.5f * (x1 - x2));
           return (((((c3 * t) + c2) * t) + c1) * t) + c0;
       }

       #region Terrain/Road Smoothing

       /// <summary>
       /// Blends heights toward nearby road cells. If the two grids differ in size, or Passes is 0,
       /// the input array itself is returned.
       /// </summary>
       public static float[,] SmoothRoadTerrain(int Passes, float[,] HeightData, byte[,] RoadMask, int _borderSmoothDistance = 4)
       {
           // The inputs must match in size, since each height cell is checked against the road
           // cell at the same index.
           if (HeightData.GetLength(0) != RoadMask.GetLength(0) || HeightData.GetLength(1) != RoadMask.GetLength(1))
               return HeightData;

           float[,] outputHeightMap;

           int width = HeightData.GetLength(0);
           int height = HeightData.GetLength(1);

           outputHeightMap = HeightData;


           // A zero or negative Passes skips the loop and returns the input array itself.
           while (Passes > 0)
           {
               Passes--;
               // Each pass smooths the previous pass's output.
               HeightData = outputHeightMap;
               // Each pass writes into a fresh array, so cells read within a pass always hold the
               // previous pass's values.
               outputHeightMap = new float[width, height];

               for (int y = 0; y < height; y++)
               {
                   for (int x = 0; x < width; x++)
                   {
                       int count = 0;

                       float tempHeightTotal = 0.0f;

                       bool isParticipating = false;

                       isParticipating |= RoadMask[x, y] != 0;

                       for (int i = 0; i < Socket.NeighborsEightWay.Count; i++)
                       {
                           // A cell takes part if it is a road cell or one of the eight offsets
                           // scaled by _borderSmoothDistance lands on a road; with the default of
                           // 4 this looks four cells away.
                           Vector2i N = Socket.NeighborsEightWay[i] * _borderSmoothDistance;

                           if (x + N.x < width && x + N.x >= 0 && y + N.y < height && y + N.y >= 0)
                           {
                               isParticipating |= RoadMask[x + N.x, y + N.y] != 0;
                           }
                       }

                       if (!isParticipating)
                       {
                           outputHeightMap[x, y] = HeightData[x, y];
                           continue;
                       }

                       // Left
                       if (x - 1 >= 0)
                       {
                           if (RoadMask[x - 1, y] > 0)
                           {
                               tempHeightTotal += HeightData[x - 1, y];
                               count++;
                           }

                           if (y - 1 >= 0)
                           {
                               if (RoadMask[x - 1, y - 1] > 0)
                               {
                                   tempHeightTotal += HeightData[x - 1, y - 1];
                                   count++;
                               }
                           }

                           if (y + 1 < height)
                           {
                               if (RoadMask[x - 1, y + 1] > 0)
                               {
                                   tempHeightTotal += HeightData[x - 1, y + 1];
                                   count++;
                               }
                           }
                       }
                       
                       // Right
                       if (x + 1 < width)
                       {
                           if (RoadMask[x + 1, y] > 0)
                           {
                               tempHeightTotal += HeightData[x + 1, y];
                               count++;
                           }

                           if (y - 1 >= 0)
                           {
                               if (RoadMask[x + 1, y - 1] > 0)
                               {
                                   tempHeightTotal += HeightData[x + 1, y - 1];
                                   count++;
                               }
                           }

                           if (y + 1 < height)
                           {
                               if (RoadMask[x + 1, y + 1] > 0)
                               {
                                   tempHeightTotal += HeightData[x + 1, y + 1];
                                   count++;
                               }
                           }
                       }

                       // Bottom
                       if (y - 1 >= 0)
                       {
                           if (RoadMask[x, y - 1] > 0)
                           {
                               tempHeightTotal += HeightData[x, y - 1];
                               count++;
                           }
                       }

                       // Top
                       if (y + 1 < height)
                       {
                           if (RoadMask[x, y + 1] > 0)
                           {
                               tempHeightTotal += HeightData[x, y + 1];
                               count++;
                           }
                       }

                       // The average covers only the immediate neighbours that are road cells; the
                       // cell's own mask is not counted.
                       if (count > 0)
                       {
                           // The cell moves halfway toward that average. Example: height 10 with
                           // road neighbours at 20 and 30 gives an average of 25 and an output of
                           // 17.5.
                           outputHeightMap[x, y] = (HeightData[x, y] + (tempHeightTotal / count)) * 0.5f;
                       }
                       else
                       {
                           outputHeightMap[x, y] = HeightData[x, y];
                       }
                   }
               }
           }

           return outputHeightMap;
       }
       public static Vector2 GetRoadDirectionFromRotation(int rot)
       {
           // rot 0 to 3 gives up, right, down and left, a clockwise quarter turn per step; any
           // other value throws IndexOutOfRangeException.
           return neighbors[rot];
       }
       private static Vector2[] neighbors = new Vector2[] { Vector2.up, Vector2.right, Vector2.down, Vector2.left };
       #endregion
   }
}
