/*
 * Draws a 72 by 28 text picture of a MandelBrot pass on the console, optionally after zooming with
 * four command-line numbers, then prints the view's bounds.
 */
using System;
using System.Globalization;

namespace TheMandler {
    class Program {
        static void Main(string[] args) {
            var mandel = new MandelBrot();
            if (args.Length == 4) {
                // The invariant culture makes "." the decimal separator on any machine locale, so
                // an argument like "-0.5" parses the same everywhere.
                var c = CultureInfo.InvariantCulture;
                mandel.ZoomIn(double.Parse(args[0], c), double.Parse(args[1], c),
                    double.Parse(args[2], c), double.Parse(args[3], c));
            }
            var width = 72;
            var height = 28;
            mandel.MandleIt(width, height);
            // Grid row 0 is the bottom row, so the top row (y near 1) is printed first.
            for (int row = height - 1; row >= 0; row--) {
                var line = new char[width];
                for (int x = 0; x < width; x++) {
                    // Adding .5 samples each column's centre; column 0 of 72 reads at a fraction
                    // of about .007.
                    var value = mandel.Interpolate((x + .5) / width, (row + .5) / height);
                    // Only an exact 1 draws '#'; smaller values fall to '+', '.' or a blank at the
                    // .02 and .005 thresholds.
                    line[x] = value == 1 ? '#' : value >= .02 ? '+' : value >= .005 ? '.' : ' ';
                }
                Console.WriteLine(new string(line));
            }
            Console.WriteLine(FormattableString.Invariant(
                $"Left {mandel.Left}, Right {mandel.Right}, Top {mandel.Top}, Bottom {mandel.Bottom}"));
        }
    }
}
