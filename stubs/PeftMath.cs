// Stand-in for peftmathu.dll (native spectral maths): the three imports of the plug-in as managed code.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using PEDATASERVERLib;

namespace peftmathu
{
    public static class NativeMethods
    {
        const int DsInvalid = 1005, DsNoIntersect = 1020, TooFewPoints = 1045;

        /// <summary>Scores every reference r against every source s (index r*S + s); errors per pair, 0 = scored.</summary>
        public static int EuclideanSearchAll(object vtTargetDS, object vtRefDS, bool bUseOverlap, double dXStart, double dXEnd,
            object vtBlanks, ref object vtCorrelation, ref object vtErrors, ref object vtTargetData)
        {
            Array sources = vtTargetDS as Array ?? new object[0];
            Array refs = vtRefDS as Array ?? new object[0];
            int S = sources.Length;
            double[] correlation = new double[S * refs.Length];
            int[] errors = new int[S * refs.Length];
            for (int r = 0; r < refs.Length; r++)
                for (int s = 0; s < S; s++)
                    errors[r * S + s] = Score(sources.GetValue(s), refs.GetValue(r), bUseOverlap, dXStart, dXEnd, vtBlanks as double[], out correlation[r * S + s]);
            vtCorrelation = correlation;
            vtErrors = errors;
            return 0;
        }

        public static int EuclideanSearch(IntPtr pTargetDS, IntPtr pRefDS, bool bUseOverlap, double dXStart, double dXEnd,
            object vtBlanks, ref double dCorrelation)
        {
            return Score(pTargetDS, pRefDS, bUseOverlap, dXStart, dXEnd, vtBlanks as double[], out dCorrelation);
        }

        static DSet2C1IClass Spectrum(object o)
        {
            if (o is IntPtr)
                return (IntPtr)o == IntPtr.Zero ? null : Marshal.GetObjectForIUnknown((IntPtr)o) as DSet2C1IClass;
            return o as DSet2C1IClass;
        }

        // The reference is sampled at the source's points in the range, outside the blanks, by linear
        // interpolation; the score is the correlation of the mean-centred vectors (= 1 - d²/2 of the unit vectors).
        static int Score(object source, object reference, bool overlap, double start, double end, double[] blanks, out double score)
        {
            score = 0;
            try
            {
                DSet2C1IClass src = Spectrum(source), rf = Spectrum(reference);
                if (src == null || rf == null || src.UsedPts == 0 || rf.UsedPts == 0)
                    return DsInvalid;
                double sLast = src.X0 + (src.UsedPts - 1) * src.Delta, rLast = rf.X0 + (rf.UsedPts - 1) * rf.Delta;
                double lo = Math.Max(Math.Min(src.X0, sLast), Math.Min(rf.X0, rLast));
                double hi = Math.Min(Math.Max(src.X0, sLast), Math.Max(rf.X0, rLast));
                if (!overlap)
                {
                    lo = Math.Max(lo, Math.Min(start, end));
                    hi = Math.Min(hi, Math.Max(start, end));
                }
                if (lo > hi)
                    return DsNoIntersect;
                double eps = 1e-9 * (Math.Abs(src.Delta) + Math.Abs(rf.Delta));
                List<double> a = new List<double>(), b = new List<double>();
                for (int i = 0; i < src.UsedPts; i++)
                {
                    double x = src.X0 + i * src.Delta;
                    if (x < lo - eps || x > hi + eps || InBlank(x, blanks))
                        continue;
                    a.Add(src.YValues[i]);
                    b.Add(Interpolate(rf, x));
                }
                if (a.Count < 3)
                    return TooFewPoints;
                score = Correlation(a, b);
                return double.IsNaN(score) ? DsInvalid : 0;
            }
            catch (Exception)
            {
                return DsInvalid;
            }
        }

        static bool InBlank(double x, double[] blanks)
        {
            for (int k = 0; blanks != null && k + 1 < blanks.Length; k += 2)
                if (x > Math.Min(blanks[k], blanks[k + 1]) && x < Math.Max(blanks[k], blanks[k + 1]))
                    return true;
            return false;
        }

        static double Interpolate(DSet2C1IClass s, double x)
        {
            if (s.UsedPts < 2 || s.Delta == 0)
                return s.YValues[0];
            double j = Math.Max(0, Math.Min(s.UsedPts - 1, (x - s.X0) / s.Delta));
            int j0 = Math.Min((int)j, s.UsedPts - 2);
            return s.YValues[j0] + (j - j0) * (s.YValues[j0 + 1] - s.YValues[j0]);
        }

        static double Correlation(List<double> a, List<double> b)
        {
            double ma = 0, mb = 0;
            for (int i = 0; i < a.Count; i++) { ma += a[i]; mb += b[i]; }
            ma /= a.Count;
            mb /= b.Count;
            double ab = 0, aa = 0, bb = 0;
            for (int i = 0; i < a.Count; i++)
            {
                ab += (a[i] - ma) * (b[i] - mb);
                aa += (a[i] - ma) * (a[i] - ma);
                bb += (b[i] - mb) * (b[i] - mb);
            }
            // A flat vector has no shape to compare: score 0.
            return aa == 0 || bb == 0 ? 0 : Math.Max(-1, Math.Min(1, ab / Math.Sqrt(aa * bb)));
        }

        /// <summary>
        /// Peaks between dXStart and dXEnd (minima for transmittance) whose height above the higher of their two
        /// valleys exceeds dThreshold, at most nMaxPeaks (the most prominent), in data order. peaks: x,y pairs;
        /// bases: the N+1 valleys bracketing them, x,y pairs; widths: full width at half height in x units.
        /// </summary>
        public static int FindPeaksFWHH(IDSet2C1I pUnkSrc, double dXStart, double dXEnd, double dThreshold, int nOptions,
            int nMaxPeaks, string lpszTableName, ref int nPeaksFound, ref int nBasesFound, ref object peaks,
            ref object bases, ref object widths, int nAlgorithm)
        {
            DSet2C1IClass s = pUnkSrc as DSet2C1IClass;
            if (s == null)
                return 1;
            UnitType u = s.YAxisUnitType;
            double sign = u == UnitType.uTransmission || u == UnitType.PERCENT_TRANSMISSION || u == UnitType.uTransmissionDouble ? -1 : 1;
            double lo = Math.Min(dXStart, dXEnd), hi = Math.Max(dXStart, dXEnd), eps = 1e-9 * Math.Abs(s.Delta);
            List<int> idx = new List<int>();
            for (int i = 0; i < s.UsedPts; i++)
            {
                double x = s.X0 + i * s.Delta;
                if (x >= lo - eps && x <= hi + eps)
                    idx.Add(i);
            }
            if (idx.Count < 3)
                return 1;
            double[] v = new double[idx.Count];
            for (int k = 0; k < v.Length; k++)
                v[k] = sign * s.YValues[idx[k]];

            List<int> cand = new List<int>();
            for (int k = 1; k + 1 < v.Length; k++)
                if (v[k] > v[k - 1] && v[k] >= v[k + 1])
                    cand.Add(k);
            // Drop the least prominent peak until all stand above the threshold and there are few enough.
            while (cand.Count > 0)
            {
                int worst = -1;
                double worstProm = double.MaxValue;
                for (int c = 0; c < cand.Count; c++)
                {
                    double prom = v[cand[c]] - Math.Max(v[Valley(v, c == 0 ? 0 : cand[c - 1], cand[c])],
                                                        v[Valley(v, cand[c], c + 1 < cand.Count ? cand[c + 1] : v.Length - 1)]);
                    if (prom < worstProm) { worstProm = prom; worst = c; }
                }
                if (worstProm > dThreshold && worstProm > 0 && cand.Count <= nMaxPeaks)
                    break;
                cand.RemoveAt(worst);
            }

            int n = cand.Count;
            double[] p = new double[2 * n], bs = new double[2 * (n + 1)], w = new double[n];
            int[] valleys = new int[n + 1];
            for (int c = 0; c <= n; c++)
            {
                valleys[c] = Valley(v, c == 0 ? 0 : cand[c - 1], c < n ? cand[c] : v.Length - 1);
                bs[2 * c] = s.X0 + idx[valleys[c]] * s.Delta;
                bs[2 * c + 1] = s.YValues[idx[valleys[c]]];
            }
            for (int c = 0; c < n; c++)
            {
                int k = cand[c];
                p[2 * c] = s.X0 + idx[k] * s.Delta;
                p[2 * c + 1] = s.YValues[idx[k]];
                double half = (v[k] + Math.Max(v[valleys[c]], v[valleys[c + 1]])) / 2;
                int l = k, r = k;
                while (v[l] >= half) l--;
                while (v[r] >= half) r++;
                double xl = idx[l] + (half - v[l]) / (v[l + 1] - v[l]);
                double xr = idx[r] - (half - v[r]) / (v[r - 1] - v[r]);
                w[c] = Math.Abs((xr - xl) * s.Delta);
            }
            nPeaksFound = n;
            nBasesFound = n + 1;
            peaks = p;
            bases = bs;
            widths = w;
            return 0;
        }

        // The lowest point of v between indexes from and to (inclusive).
        static int Valley(double[] v, int from, int to)
        {
            int m = from;
            for (int k = from; k <= to; k++)
                if (v[k] < v[m])
                    m = k;
            return m;
        }
    }
}
