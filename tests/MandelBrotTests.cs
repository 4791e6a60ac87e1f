/*
 * Tests MandelBrot with xUnit: grid values and row order after MandleIt, zero reads and edge
 * clamping in Interpolate, holding sync during a pass, and that bounds and zoom take effect only
 * at the next pass. The helpers compute an 8 by 4 grid on the view -2..2 by -1..3 and read cells
 * at their centres, so each assertion names a single cell.
 */
using System.Threading;
using Xunit;

namespace TheMandler {
    public class MandelBrotTests {
        // On this view an 8 by 4 grid has cells at x = -2, -1.5 .. 1.5 and y = -1, 0, 1, 2.
        static MandelBrot Computed() {
            var mandel = new MandelBrot(-2, 2, 3, -1);
            mandel.MandleIt(8, 4);
            return mandel;
        }

        /// <summary>
        /// Turns cell indices into centre fractions; cell (4, 1) on 8 by 4 gives (.5625, .375),
        /// which Interpolate maps back to that cell.
        /// </summary>
        static double Cell(MandelBrot mandel, int x, int y) {
            return mandel.Interpolate((x + .5) / mandel.ResolutionSizeX, (y + .5) / mandel.ResolutionSizeY);
        }

        static double[,] Grid(MandelBrot mandel) {
            var grid = new double[mandel.ResolutionSizeX, mandel.ResolutionSizeY];
            for (int x = 0; x < grid.GetLength(0); x++)
                for (int y = 0; y < grid.GetLength(1); y++)
                    grid[x, y] = Cell(mandel, x, y);
            return grid;
        }

        [Fact]
        public void MandleItComputesTheGridWithRowZeroAtTheBottom() {
            var mandel = Computed();
            Assert.Equal(8, mandel.ResolutionSizeX);
            Assert.Equal(4, mandel.ResolutionSizeY);
            Assert.Equal(1, Cell(mandel, 4, 1));     // c = 0 never escapes
            Assert.Equal(.001, Cell(mandel, 6, 1));  // c = 1 escapes after one step
            Assert.Equal(1, Cell(mandel, 4, 0));     // c = -i, the bottom row
            Assert.Equal(0, Cell(mandel, 4, 3));     // c = 2i, the top row
        }

        [Fact]
        public void ReaderLockingSyncWaitsForTheFinishedPass() {
            var mandel = new MandelBrot();
            var pass = new Thread(() => mandel.MandleIt(1000, 1000));
            pass.Start();
            // Waits up to ten seconds for progress, so the lock below is requested while the pass
            // is still running rather than after it.
            Assert.True(SpinWait.SpinUntil(() => mandel.Completion > 0, 10000));
            var seen = mandel.Completion;
            Assert.True(seen > 0 && seen < 1);
            // Taking sync blocks until the pass lets go, and the test expects Completion to be 1
            // by then, so a reader holding sync never sees a half-built grid.
            lock (mandel.sync) {
                Assert.Equal(1, mandel.Completion);
                Assert.Equal(1, mandel.Interpolate(2 / 2.75, .5));  // c = 0
            }
            pass.Join();
        }

        [Fact]
        public void InterpolateReadsZeroBeforeAPassAndClampsToTheEdge() {
            // A fresh instance with no pass reads 0; .6 of 8 columns is 4.8, so column 4, and .375
            // of 4 rows is 1.5, so row 1.
            Assert.Equal(0, new MandelBrot(-2, 2, 3, -1).Interpolate(.6, .375));
            var mandel = Computed();
            Assert.Equal(.001, mandel.Interpolate(2, .375));  // last column, c = 1.5
            Assert.Equal(0, mandel.Interpolate(-1, .375));    // first column, c = -2
            Assert.Equal(1, mandel.Interpolate(.6, -1));      // bottom row, c = -i
            Assert.Equal(0, mandel.Interpolate(.6, 2));       // top row, c = 2i
        }

        [Fact]
        public void ZoomAndBoundsChangeTheGridOnlyOnTheNextPass() {
            var mandel = new MandelBrot();
            mandel.MandleIt(8, 4);
            var before = Grid(mandel);
            mandel.ZoomIn(.5, 0, 1, 1);
            Assert.Equal(new[] { -.625, .75, 1, -1 }, new[] { mandel.Left, mandel.Right, mandel.Top, mandel.Bottom });
            // ZoomIn moved the bounds, yet the grid still holds the earlier pass until MandleIt
            // runs again.
            Assert.Equal(before, Grid(mandel));
            mandel.MandleIt(8, 4);
            Assert.NotEqual(before, Grid(mandel));
            mandel.Left = -2; mandel.Right = 2; mandel.Top = 3; mandel.Bottom = -1;
            mandel.MandleIt(8, 4);
            // Setting the four bounds by hand to the values Computed passes to its constructor
            // reproduces that grid exactly.
            Assert.Equal(Grid(Computed()), Grid(mandel));
        }
    }
}
