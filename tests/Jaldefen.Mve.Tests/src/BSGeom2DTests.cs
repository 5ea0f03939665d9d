/*
 * Checks the BSGeom_2D wrapper in three ways: the prefix of its version string, that releasing a
 * triangulation holder may be repeated or left to the finalizer, and the exact text that each
 * struct's ToString gives for known values.
 */
using System;
using System.Globalization;
using System.Threading;

using JALDEFEN.BSGeom_2D;
using Xunit;

namespace Jaldefen.Mve.Tests
{
    public class BSGeom2DTests
    {
        [Fact]
        public void VersionNamesTheLibrary()
        {
            // StartsWith, so any text that follows this prefix is allowed.
            Assert.StartsWith("BSDTSimplexLib2D Managed - ver. Oct 22 2007", BSDT_2D.GetVersion());
        }

        [Fact]
        public void TriangulationHolderIsReleasedAnyNumberOfTimes()
        {
            BSDT_2D dt = new BSDT_2D();
            dt.Destroy_DT();
            dt.Destroy_DT();
            dt.Dispose();
            dt.Dispose();

            // An instance left to the finalizer releases itself too.
            new BSDT_2D();
            // Collect and then WaitForPendingFinalizers make the finalizer of the unreferenced
            // instance run while this test is still running.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        [Fact]
        public void StructsPrintTheirValues()
        {
            // Invariant culture fixes '.' as the decimal separator; the expected strings use three
            // decimals, so 1 / 3.0 prints as 0.333.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Assert.Equal("3 [1.500, -2.250]", new Vertex_2Df { nIndex = 3, x = 1.5f, y = -2.25f }.ToString());
            Assert.Equal("4 [0.333, 2.000]", new Vertex_2Dd { nIndex = 4, x = 1 / 3.0, y = 2 }.ToString());
            // Fields that are not set stay zero, so x_min prints as 0.000 and the whole Z range as
            // [0.000, 0.000].
            Assert.Equal("X[0.000, 1.000], Y[-1.000, 2.500], Z[0.000, 0.000]",
                new BoundingBoxf { x_max = 1, y_min = -1, y_max = 2.5f }.ToString());
            Assert.Equal("X[-1.000, 1.000], Y[0.000, 0.000], Z[2.000, 3.000]",
                new BoundingBoxd { x_min = -1, x_max = 1, z_min = 2, z_max = 3 }.ToString());
            // The expected text has two spaces before PNB.
            Assert.Equal("7 [0, 1, 2],  PNB[3, 4, 5]",
                new Simplex_2D { nIndex = 7, iv0 = 0, iv1 = 1, iv2 = 2, pnb0 = 3, pnb1 = 4, pnb2 = 5 }.ToString());
        }
    }
}
