/*
 * Checks how RegionSearchParameters turns a Start, End, Include table into the search's regions,
 * its outer range and the blanked gaps.
 */
using System.Data;
using Dralaren.GarmeNex.MSSearchProcess;
using Xunit;

namespace Tests
{
    public class RegionSearchParametersTests
    {
        /// <summary>
        /// Flat triples of Start, End and Include, one row each.
        /// </summary>
        static DataTable Regions(params object[] rows)
        {
            var table = new DataTable();
            table.Columns.Add("Start", typeof(double));
            table.Columns.Add("End", typeof(double));
            table.Columns.Add("Include", typeof(bool));
            for (int i = 0; i < rows.Length; i += 3)
                table.Rows.Add(rows[i], rows[i + 1], rows[i + 2]);
            return table;
        }

        // Added regions come after the peak regions in the table: the search takes them in descending Start order.
        [Fact]
        public void IncludedRegionsAreTakenInDescendingStartOrder()
        {
            var p = new RegionSearchParameters();
            // Sorted by Start, the included regions run 4000-3981, 2500-2000 and 1500-1000. The
            // range spans their outer bounds, 4000 to 1000. The blanks are the gaps 3981-2500 and
            // 2000-1500, so the excluded 2800-2600 falls inside a blank.
            p.Initialize(Regions(2500.0, 2000.0, true, 2800.0, 2600.0, false, 1500.0, 1000.0, true, 4000.0, 3981.0, true));
            Assert.Equal(new[] { 4000.0, 3981.0, 2500.0, 2000.0, 1500.0, 1000.0 }, p.SearchRegions);
            Assert.Equal(new[] { 4000.0, 1000.0 }, new[] { p.RangeStart, p.RangeEnd });
            Assert.Equal(new[] { 3981.0, 2500.0, 2000.0, 1500.0 }, p.BlankRegions);
        }

        [Fact]
        public void NoIncludedRegionLeavesNoRegions()
        {
            var p = new RegionSearchParameters();
            // With nothing included, all three stay unset.
            p.Initialize(Regions(4000.0, 3000.0, false));
            Assert.Null(p.SearchRegions);
            Assert.Equal(0.0, p.RangeStart);
            Assert.Null(p.BlankRegions);
        }
    }
}
