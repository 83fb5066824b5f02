/*
 * Defines the enum, struct and class whose constructors, overloads, ref, array, event and throwing
 * members the tests call by name.
 */
using System;
using System.Globalization;

namespace TeltaTro.MelsaNex.Interop.Tests
{
    // Classes the tests call into through CallMethod, as the host's script would.
    public enum Color { Red, Green, Blue }

    public struct Point
    {
        public Point(int x, int y) { X = x; Y = y; }
        public int X;
        public int Y;
    }

    public class Counter
    {
        public Counter() { }
        /// <summary>
        /// Builds Value as the point's product: Point(3, 4) gives 12.
        /// </summary>
        public Counter(Point p) { Value = p.X * p.Y; }
        public Counter(int start) { Value = start; }

        public int Value { get; set; }
        /// <summary>
        /// Returns the new Value: from 5, Add(2) gives 7.
        /// </summary>
        public int Add(int amount) { return Value += amount; }

        public event EventHandler Ticked;
        /// <summary>
        /// Does nothing with no handler; OnTicked, once subscribed, adds one per tick.
        /// </summary>
        public void Tick() { if (Ticked != null) Ticked(this, EventArgs.Empty); }
        public void OnTicked(object sender, EventArgs e) { Value++; }

        public static string Describe(int i, double d, bool b, string s)
        {
            // Invariant culture keeps the decimal point fixed: (1, 2.5, true, "x") gives "1 2.5
            // True x".
            return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", i, d, b, s);
        }
        /// <summary>
        /// Both change for the caller: 3 and "ab" return as 6 and "abab".
        /// </summary>
        public static void Twice(ref int value, ref string text) { value *= 2; text += text; }
        /// <summary>
        /// These change the passed arrays in place, returning nothing.
        /// </summary>
        public static void Double(int[] values) { for (int i = 0; i < values.Length; i++) values[i] *= 2; }
        public static void Shift(IntPtr[] values) { for (int i = 0; i < values.Length; i++) values[i] += 1; }
        public static void ShiftUnsigned(UIntPtr[] values) { for (int i = 0; i < values.Length; i++) values[i] += 1; }
        public static int Area(Point p) { return p.X * p.Y; }
        public static string Name(Color c) { return c.ToString(); }
        public static int ValueOf(Counter c) { return c.Value; }
        public static Color Favourite() { return Color.Blue; }
        public static Counter Make(int value) { return new Counter(value); }
        public static void Fail() { throw new InvalidOperationException("no luck"); }

        /// <summary>
        /// Each overload returns its parameter type's name, showing which one a call resolved to.
        /// </summary>
        public static string Pick(int i) { return "int"; }
        public static string Pick(string s) { return "string"; }
        public static string Pick(Point p) { return "Point"; }
        public static string Loose(Point p) { return "Point"; }
        public static string Loose(Counter c) { return "Counter"; }
    }
}
