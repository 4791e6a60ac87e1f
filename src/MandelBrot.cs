/*
 * Computes Mandelbrot escape-time values over a rectangle of the complex plane into a grid, then
 * answers lookups by fractional position. MandleIt fills the grid while holding sync and updates a
 * completion fraction as it goes. Interpolate returns 0 until completion reaches 1, then maps x
 * and y in 0..1 to a clamped grid cell. ZoomIn replaces the bounds with a sub-rectangle, so
 * MandleIt must run again before lookups match the new region.
 */
using System;

namespace TheMandler {
    public class MandelBrot {
        double left, right, top, bottom;
        float completion;
        int resolutionSizeX;
        double resolutionX;
        int resolutionSizeY;
        double resolutionY;
        double[][]   values;
        /// <summary>
        /// Default region spans real -2 to 0.75 and imaginary -1 to 1.
        /// </summary>
        public MandelBrot()
            : this(-2, .75, 1, -1) {
        }

        /// <summary>
        /// MandleIt holds this lock for the whole grid computation.
        /// </summary>
        public Object sync = new Object();

        public MandelBrot(double left, double right, double top, double bottom) {
            this.left = left; this.right = right;
            this.top = top; this.bottom = bottom;
        }

        /// <summary>
        /// Clamps a column index into 0..resolutionSizeX-1; with 800 columns, x = 1 gives 800,
        /// which becomes 799.
        /// </summary>
        void ConstrainValueX(ref int value) {
            if (value >= resolutionSizeX) value = resolutionSizeX - 1;
            if (value < 0) value = 0;
        }

        void ConstrainValueY(ref int value) {
            if (value >= resolutionSizeY) value = resolutionSizeY - 1; 
            if (value < 0) value = 0;
        }

        /// <summary>
        /// Arguments are fractions of the current width and height, with y measured down from top.
        /// Both extents are taken before any bound changes, so all four use the old region.
        /// Example: with left -2 and right 0.75, r is 2.75, and x1 = 0.5 gives a new left of
        /// -0.625.
        /// </summary>
        public void ZoomIn(double x1, double y1, double x2, double y2) {
            var r = Math.Abs(right - left);
            var b = Math.Abs(bottom - top);
            var mx1 = (x1) * r + left;
            var my1 = (top) - (y1) * b;
            var mx2 = (x2) * r + left ;
            var my2 = (top) - (y2) * b;
            left = mx1;
            right = mx2;
            top = my1;
            bottom = my2;
        }

        public double Interpolate(double x, double y) {
            // Returns 0 while a computation is running or before the first one.
            if (completion < 1) return 0;
            var xx = x * resolutionX;
            var yy = y * resolutionY;
            // Truncation picks the lower cell; no blending between neighbouring cells takes place.
            int X = (int)xx;
            int Y = (int)yy;
            ConstrainValueX(ref X);
            ConstrainValueY(ref Y);
            return values[X][Y];
        }

        public double Bottom {
            get { return bottom; }
            set { bottom = value; }
        }

        public double Top {
            get { return top; }
            set { top = value; }
        }

        public double Right {
            get { return right; }
            set { right = value; }
        }

        public double Left {
            get { return left; }
            set { left = value; }
        }

        public int ResolutionSizeX {
            get {
                return resolutionSizeX;
            }
        }

        public int ResolutionSizeY {
            get {
                return resolutionSizeY;
            }
        }

        public float Completion {
            get {
                return completion;
            }
        }

        public void MandleIt(int resolutionX, int resolutionY) {
            lock (sync) {
                var xRes = resolutionX;
                this.resolutionX = resolutionX;
                resolutionSizeX = resolutionX;
                var yRes = resolutionY;
                this.resolutionY = resolutionY;
                resolutionSizeY = resolutionY;
                completion = 0;
                values = new double[xRes][];
                
                // Rows start at bottom, so y index 0 is the bottom edge of the region.
                var deltaX = (right - left) / this.resolutionX;
                var deltaY = (top - bottom) / this.resolutionY;
                var startXX =  left;
                var startYY =  bottom;
                // Total cell count, used as the denominator for completion.
                var maxCount = (this.resolutionX*this.resolutionY);
                double finished = 0;

                var rx = xRes;
                    for (int x = 0; x < rx; x++) {
                        values[x] = new double[yRes];
                        startYY = bottom;

                        for (int y = 0; y < yRes; y++) {
                            finished++;
                            // Updated per cell, so the Completion property can report progress
                            // during a run.
                            completion = (float)(finished / maxCount);
                            var zRe = startXX;
                            var zIm = startYY;
                            double val = 0;
                            var maxValue = 1000.0;
                            // Iterates z = z² + c until |z| reaches 2 (squared magnitude 4) or 300
                            // iterations.
                            while (zRe * zRe + zIm * zIm < 4 && val < 300) {
                                double temp = zRe * zRe - zIm * zIm + startXX;
                                zIm = 2 * zRe * zIm + startYY;
                                zRe = temp;

                                val++;
                            }

                            // Dividing by 1000 keeps escaping points below 0.3; 150 iterations
                            // gives 0.15. Points that never escape are set to 1 on the next line.
                            values[x][y] = val / maxValue;
                            if (val == 300) values[x][y] = 1;
                            startYY += deltaY;
                        }
                        startXX += deltaX;
                    }

                // Enables Interpolate only after every cell has been filled.
                completion = 1;
            }
        }


    }
}
