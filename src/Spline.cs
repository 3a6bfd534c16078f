/*
 * Densifies a polyline: CalcSpline returns the input points with one interpolated point inserted
 * between each neighbouring pair, so n points become 2n-1. Each new point is a four-point weighted
 * blend of its neighbours. At both ends the first and last points are repeated once to supply the
 * missing neighbour.
 */
using UnityEngine;

public class Spline
{
    public Vector3[] CalcSpline(Vector3[] src)
    {
        Vector3[] dist = null;
        // calHalf holds src with its end points doubled: s0, s0, s1, …, s(n-1), s(n-1).
        Vector3[] calHalf = new Vector3[src.Length + 2];

        for (int i = 0; i < src.Length; i++)
            calHalf[i + 1] = src[i];
        // An empty src throws IndexOutOfRangeException here.
        calHalf[0] = src[0];
        calHalf[src.Length + 1] = src[src.Length - 1];

        int len = calHalf.Length;

        Vector3[] calSpline = new Vector3[len * 2];
        // Spline Algorithm 
        float c_k0 = -0.0625f;
        float c_k1 = 0.5625f;
        float c_k2 = 0.5625f;
        float c_k3 = -0.0625f;

        // Runs n-1 times: even slots get s_i and odd slots get the point between s_i and s_(i+1).
        for (int i = 0; i < len - 3; i++)
        {
            calSpline[i * 2].x = calHalf[i + 1].x;
            calSpline[i * 2].y = calHalf[i + 1].y;
            calSpline[i * 2].z = calHalf[i + 1].z;

            calSpline[i * 2 + 1].x = c_k0 * calHalf[i + 0].x +
                                     c_k1 * calHalf[i + 1].x +
                                     c_k2 * calHalf[i + 2].x +
                                     c_k3 * calHalf[i + 3].x;
            calSpline[i * 2 + 1].y = c_k0 * calHalf[i + 0].y +
                                     c_k1 * calHalf[i + 1].y +
                                     c_k2 * calHalf[i + 2].y +
                                     c_k3 * calHalf[i + 3].y;
            calSpline[i * 2 + 1].z = c_k0 * calHalf[i + 0].z +
                                     c_k1 * calHalf[i + 1].z +
                                     c_k2 * calHalf[i + 2].z +
                                     c_k3 * calHalf[i + 3].z;
        }

        // 2(n+2)-5 = 2n-1 slots; for n = 3 the result is s0, m0, s1, m1, s2, and a single point
        // comes back alone.
        dist = new Vector3[calSpline.Length - 5];

        dist[0] = calHalf[0];

        for (int j = 0; j < dist.Length - 2; j++)
            dist[j + 1] = calSpline[j + 1];

        dist[dist.Length - 1] = calHalf[calHalf.Length - 1];

        return dist;
    }

}
