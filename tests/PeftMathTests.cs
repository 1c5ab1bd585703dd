using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using PEDATASERVERLib;
using peftmathu;
using Xunit;

namespace Tests
{
    // The managed replacement of peftmathu.dll: the search score and the peak finder.
    public class PeftMathTests
    {
        // Bands at 3000 (width 20, FWHH ~47.1) and 1500 (width 10, FWHH ~23.5) of heights h1, h2, times scale plus offset.
        static DSet2C1IClass Spectrum(double x0, double dx, int n, double h1 = 1, double h2 = 0.5, double scale = 1, double offset = 0)
        {
            var text = new StringBuilder("# test\n");
            for (int i = 0; i < n; i++)
            {
                double x = x0 + i * dx;
                text.AppendLine(FormattableString.Invariant($"{x} {offset + scale * (h1 * Band(x, 3000, 20) + h2 * Band(x, 1500, 10))}"));
            }
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text.ToString());
            try { return DSet2C1IClass.ReadFile(path)[0]; }
            finally { File.Delete(path); }
        }

        static double Band(double x, double c, double w) { return Math.Exp(-(x - c) * (x - c) / (2 * w * w)); }

        static readonly DSet2C1IClass Sample = Spectrum(4000, -2, 1801);

        static int Search(DSet2C1IClass s, DSet2C1IClass r, bool overlap, double start, double end, double[] blanks, out double corr)
        {
            IntPtr ps = Marshal.GetIUnknownForObject(s), pr = Marshal.GetIUnknownForObject(r);
            try
            {
                corr = double.NaN;
                return NativeMethods.EuclideanSearch(ps, pr, overlap, start, end, blanks, ref corr);
            }
            finally { Marshal.Release(ps); Marshal.Release(pr); }
        }

        [Fact]
        public void SameShapeScoresOneWhateverTheScaleOffsetAndSampling()
        {
            Assert.Equal(0, Search(Sample, Sample, true, 0, 0, null, out double same));
            Assert.Equal(1.0, same, 12);
            // ascending, coarser grid, scaled and offset: the reference is interpolated at the sample's points
            Assert.Equal(0, Search(Sample, Spectrum(400, 1, 3601, scale: 3, offset: 2), true, 0, 0, null, out double other));
            Assert.Equal(1.0, other, 6);
            Search(Sample, Spectrum(4000, -2, 1801, h2: 2), true, 0, 0, null, out double different);
            Assert.True(different < 0.9);
        }

        [Fact]
        public void RangeAndBlanksDecideWhichPointsCount()
        {
            // the reference lacks the 1500 band: equal inside [3200, 2000], in either order, or with the band blanked
            DSet2C1IClass noBand = Spectrum(4000, -2, 1801, h2: 0);
            Search(Sample, noBand, true, 0, 0, null, out double whole);
            Search(Sample, noBand, false, 2000, 3200, null, out double range);
            Search(Sample, noBand, false, 3200, 2000, null, out double reversed);
            Search(Sample, noBand, true, 0, 0, new[] { 1400.0, 1600.0 }, out double blanked);
            Assert.True(whole < 0.99);
            Assert.Equal(1.0, range, 9);
            Assert.Equal(1.0, reversed, 9);
            Assert.Equal(1.0, blanked, 9);
            // overlap ignores the range: only the common x of both spectra counts
            Search(Sample, Spectrum(4000, -2, 1001, h2: 0), true, 1400, 1600, null, out double overlap);
            Assert.Equal(1.0, overlap, 9);
        }

        [Fact]
        public void ErrorCodes()
        {
            Assert.Equal(1020, Search(Sample, Spectrum(6000, -2, 100), true, 0, 0, null, out _));
            Assert.Equal(1020, Search(Sample, Sample, false, 5000, 4500, null, out _));
            Assert.Equal(1045, Search(Sample, Sample, false, 3003, 3000, null, out _));
            double corr = 0;
            Assert.Equal(1005, NativeMethods.EuclideanSearch(IntPtr.Zero, IntPtr.Zero, true, 0, 0, null, ref corr));
        }

        [Fact]
        public void SearchAllGivesReferenceMajorArraysAndEmptyOnesWithoutReferences()
        {
            DSet2C1IClass far = Spectrum(6000, -2, 100);
            IntPtr a = Marshal.GetIUnknownForObject(Sample), b = Marshal.GetIUnknownForObject(far);
            try
            {
                object corr = null, errors = null, data = null;
                NativeMethods.EuclideanSearchAll(new[] { a, b }, new[] { a, IntPtr.Zero }, true, 0, 0, null, ref corr, ref errors, ref data);
                Assert.Equal(new[] { 0, 1020, 1005, 1005 }, (int[])errors);
                Assert.Equal(1.0, ((double[])corr)[0], 12);

                NativeMethods.EuclideanSearchAll(new[] { a }, new IntPtr[0], true, 0, 0, null, ref corr, ref errors, ref data);
                Assert.Empty((double[])corr);
                Assert.Empty((int[])errors);
            }
            finally { Marshal.Release(a); Marshal.Release(b); }
        }

        [Fact]
        public void FindPeaksFWHHFindsTheBandsInDataOrderWithTheirValleysAndWidths()
        {
            int nPeaks = 0, nBases = 0;
            object peaks = null, bases = null, widths = null;
            Assert.Equal(0, NativeMethods.FindPeaksFWHH(Sample, 400, 4000, 0.01, 15, 100, "test", ref nPeaks, ref nBases, ref peaks, ref bases, ref widths, 0));
            Assert.Equal(2, nPeaks);
            double[] p = (double[])peaks, b = (double[])bases, w = (double[])widths;
            Assert.Equal(new[] { 3000.0, 1.0, 1500.0, 0.5 }, p);
            Assert.True(b[0] >= 3000 && 3000 > b[2] && b[2] > 1500 && 1500 > b[4]);
            Assert.InRange(w[0], 46.6, 47.6); // 2.3548 * 20
            Assert.InRange(w[1], 23.0, 24.0);

            NativeMethods.FindPeaksFWHH(Sample, 4000, 400, 0.01, 15, 1, "test", ref nPeaks, ref nBases, ref peaks, ref bases, ref widths, 0);
            Assert.Equal(1, nPeaks);
            Assert.Equal(3000.0, ((double[])peaks)[0]);
        }
    }
}
