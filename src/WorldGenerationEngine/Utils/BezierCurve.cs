using System;
using System.Collections.Generic;
using UnityEngine;
namespace WorldGenerationEngine.Utils
{
    /// <summary>
    /// Samples Bezier curves by summing Bernstein basis terms over all control points. This limits
    /// the number of control points to 33, the size of the factorial table.
    /// </summary>
    public class BezierCurve
    {
        private double[] FactorialLookup;
        public BezierCurve()
        {
            CreateFactorialTable();
        }

        private double factorial(Int32 n)
        {
            if (n < 0)
            {
                throw new System.Exception("n is less than 0");
            }
            else if (n > 32)
            {
                throw new System.Exception("n is greater than 32"); // better to use BigInteger
            }

            // Values above 20! are beyond what a double holds exactly, so binomial coefficients
            // for high degrees are approximate.
            return FactorialLookup[n];
        }

        private void CreateFactorialTable()
        {
            double[] results = new double[33];

            results[0] = 1;
            results[1] = 1;
            results[2] = 2;
            results[3] = 6;
            results[4] = 24;
            results[5] = 120;
            results[6] = 720;
            results[7] = 5040;
            results[8] = 40320;
            results[9] = 362880;
            results[10] = 3628800;
            results[11] = 39916800;
            results[12] = 479001600;
            results[13] = 6227020800;
            results[14] = 87178291200;
            results[15] = 1307674368000;
            results[16] = 20922789888000;
            results[17] = 355687428096000;
            results[18] = 6402373705728000;
            results[19] = 121645100408832000;
            results[20] = 2432902008176640000;
            results[21] = 51090942171709440000d;
            results[22] = 1124000727777607680000d;
            results[23] = 25852016738884976640000d;
            results[24] = 620448401733239439360000d;
            results[25] = 15511210043330985984000000d;
            results[26] = 403291461126605635584000000d;
            results[27] = 10888869450418352160768000000d;
            results[28] = 304888344611713860501504000000d;
            results[29] = 8841761993739701954543616000000d;
            results[30] = 265252859812191058636308480000000d;
            results[31] = 8222838654177922817725562880000000d;
            results[32] = 263130836933693530167218012160000000d;

            FactorialLookup = results;
        }

        private double Ni(Int32 n, Int32 i)
        {
            double ni;
            double a1 = factorial(n);
            double a2 = factorial(i);
            double a3 = factorial(n - i);
            // Binomial coefficient n choose i. For example, n=3 and i=1 gives 6/(1*2) = 3.
            ni = a1 / (a2 * a3);
            return ni;
        }

        private double Bernstein(Int32 n, Int32 i, double t)
        {
            double basis;
            double ti; /* t^i */
            double tni; /* (1 - t)^i */

            /* Prevent problems with pow */
            if (t == 0.0 && i == 0)
                ti = 1.0;
            else
                ti = Math.Pow(t, i);

            // Sets the power to 1 when the exponent n-i is 0 and t is exactly 1, the case noted
            // above for problems with pow.
            if (n == i && t == 1.0)
                tni = 1.0;
            else
                tni = Math.Pow((1 - t), (n - i));

            //Bernstein basis
            basis = Ni(n, i) * ti * tni;
            return basis;
        }

        public void BezierVector2D(Vector2[] bezierPoints, int numOfPointsToCalculate, out List<Vector2> calculatedPoints)
        {
            calculatedPoints = new List<Vector2>();
            double t = 0.0f; // Start at time t = 0.0

            //Increment in t
            double step = 1.0f / ((double)numOfPointsToCalculate - 1.0);
            int n = bezierPoints.Length - 1;
            // The loop uses != rather than <, so a count of zero or less does not stop after zero
            // iterations.
            for (int j = 0; j != numOfPointsToCalculate; j++)
            {
                // Snapping t to 1 stops accumulated rounding error from leaving the last sample
                // just short of the end control point.
                if ((1.0 - t) < 5e-6) t = 1.0f; /* Avoid precision problem, close to 1.f as possible*/

                Vector2 newP = new Vector2(0, 0);
                for (int i = 0; i < bezierPoints.Length; i++)
                {
                    double bernstein = Bernstein(n, i, t); /* Bernstein polynomials */

                    newP.x += (float)bernstein * bezierPoints[i].x;
                    newP.y += (float)bernstein * bezierPoints[i].y;
                }
                calculatedPoints.Add(newP);
                t += step;
            }
        }

        public void BezierVector3D(Vector3[] bezierPoints, int numOfPointsToCalculate, out List<Vector3> calculatedPoints)
        {
            calculatedPoints = new List<Vector3>();
            double t = 0.0f; // Start at time t = 0.0

            //Increment in t
            double step = 1.0f / ((double)numOfPointsToCalculate - 1.0);
            int n = bezierPoints.Length - 1;
            for (int j = 0; j != numOfPointsToCalculate; j++)
            {
                if ((1.0 - t) < 5e-6) t = 1.0f; /* Avoid precision problem, close to 1.f as possible*/

                Vector3 newP = new Vector3(0, 0, 0);
                for (int i = 0; i < bezierPoints.Length; i++)
                {
                    double bernstein = Bernstein(n, i, t); /* Bernstein polynomials */

                    newP.x += (float)bernstein * bezierPoints[i].x;
                    newP.y += (float)bernstein * bezierPoints[i].y;
                    newP.z += (float)bernstein * bezierPoints[i].z;

                }
                calculatedPoints.Add(newP);
                t += step;
            }
        }

        //vB = bezierPoints
        //cpts = Number of Points to Calculate
        //vP = calculatedPoints

        public void Bezier2D(double[] vB, int cpts, double[] vP)
        {
            // vB holds interleaved x and y values, so the number of control points is half its
            // length.
            Int32 ctrlPoints = vB.Length / 2;    // Number of contol points
            Int32 clcPoints = 0;     	// Contains coordinates to calculate
            Int32 n = 0;                // Will be used in the Bernstein basis calculation
            double t = 0.0;       // Start at time t = 0.0
            double step;                // Time sequence

            //Increment in time
            step = 1.0f / ((double)cpts - 1);

            for (Int32 j = 0; j != cpts; j++)
            {
                if ((1.0 - t) < 5e-6) t = 1.0f; //Avoid precision problem, close to 1.f as possible

                n = 0;
                // The message is only logged and the write below is still attempted, so vP must
                // hold at least 2 * cpts values.
                if (clcPoints >= vP.Length)
                {
                    Log.Out(clcPoints + " greater than list count.");
                }
                vP[clcPoints] = 0;     // Init with 0 everytime, because we need to make sum of all values
                vP[clcPoints + 1] = 0; // The same 

                for (Int32 i = 0; i != ctrlPoints; i++)
                {
                    double bernstein = Bernstein(ctrlPoints - 1, i, t);// Bernstein polynomials

                    vP[clcPoints] += bernstein * vB[n];     // += to sum up all results
                    vP[clcPoints + 1] += bernstein * vB[n + 1];	// += to sum up all results

                    n += 2; // jump to next x and y value
                }
                clcPoints += 2;  // store points, jump to next index into an empty one
                t += step; // Next time sequence
            }
        }
    }
}
