/*
 * Tests XMathStatistic helpers that each take one comma-separated string, where the last field
 * often acts as a parameter. They return a number, bool, string or null. Covered: averaging
 * readings inside a spread limit that widens with the count, comparisons of the first field with
 * the others, last-value lookup, several rounding modes, scientific notation with superscript
 * exponents, and the sample standard deviation. Instance members go through one shared field; the
 * rest are static.
 */
using DralaNo;
using Xunit;

namespace DralaNo.Tests
{
    public class XMathStatisticTests
    {
        /// <summary>
        /// xUnit creates a new test-class instance for each test, so every test gets a fresh
        /// XMathStatistic.
        /// </summary>
        private readonly XMathStatistic math = new XMathStatistic();

        [Fact]
        public void GetResult_AveragesReadingsWithinTheSpread()
        {
            // Readings 10 and 12 with spread 3: the range is 2, inside the limit, so the mean 11
            // is returned.
            Assert.Equal(11, math.GetResult("10,12,3"));
        }

        [Fact]
        public void GetResult_WidensTheLimitWithTheCountAndDropsOutliers()
        {
            // One reading plus a spread returns the reading.
            Assert.Equal(5, math.GetResult("5,3"));
            // A range of 3 against a limit of 3 fails, so a range equal to the limit is already
            // too wide.
            Assert.Null(math.GetResult("10,13,3"));
            Assert.Null(math.GetResult(""));
            // A lone field has no spread to check against and gives null.
            Assert.Null(math.GetResult("10"));
            // three readings: limit 1.2x
            Assert.Equal(11, math.GetResult("10,11,12,1.8").Value, 9);
            // 1.2 × 1.6 = 1.92 is below the range of 2, so the result is null.
            Assert.Null(math.GetResult("10,11,12,1.6"));
            // four readings: 1.3x, else the first three under 1.2x in the fixed order
            Assert.Equal(11.5, math.GetResult("10,11,12,13,2.5").Value, 9);
            // 1.3 × 2 = 2.6 is below the range 3, so groups of three are tried against 2.4. Both
            // 10,11,12 and 11,12,13 fit, and the first one found wins, giving 11.
            Assert.Equal(11, math.GetResult("10,11,12,13,2").Value, 9);
            Assert.Equal(11, math.GetResult("10,20,11,12,2").Value, 9);
            // The outlier 20 leaves only 11,12,13 within 2.4, so the mean is 12.
            Assert.Equal(12, math.GetResult("20,11,12,13,2").Value, 9);
            Assert.Null(math.GetResult("10,20,30,40,2"));
            // five readings: 1.4x, else four of them under 1.3x
            Assert.Equal(12, math.GetResult("10,11,12,13,14,3").Value, 9);
            // Dropping 30 leaves 10,11,12,13, whose range 3 is within 1.3 × 3 = 3.9, so the mean
            // is 11.5.
            Assert.Equal(11.5, math.GetResult("10,11,12,30,13,3").Value, 9);
            Assert.Equal(12.5, math.GetResult("30,11,12,13,14,3").Value, 9);
            Assert.Null(math.GetResult("10,20,30,40,50,3"));
            // six readings never pass
            Assert.Null(math.GetResult("10,10,10,10,10,10,3"));
        }

        [Fact]
        public void In_NotIn_CompareTheFirstFieldWithTheRest()
        {
            // Fields are trimmed before comparing, so "a" matches " a" and In is true.
            Assert.True(math.In("a, b , a"));
            // "1" and "1.0" do not match, so the comparison is by text, not by numeric value.
            Assert.False(math.In("1,1.0,2"));
            // With no other fields there is nothing to match; NotIn gives the opposite answer in
            // each of these cases.
            Assert.False(math.In("a"));
            Assert.False(math.NotIn("a, b , a"));
            Assert.True(math.NotIn("1,1.0,2"));
            Assert.True(math.NotIn("a"));
        }

        [Fact]
        public void GetLastValue_SkipsBlanksAndNR()
        {
            // Trailing blanks and NR are passed over, so the last number is 2.
            Assert.Equal(2, math.GetLastValue("1,2,NR,,"));
            // A non-numeric last field gives null; the search does not fall back to the 2 before
            // it.
            Assert.Null(math.GetLastValue("1,2,x"));
            Assert.Null(math.GetLastValue(""));
            Assert.Null(math.GetLastValue(",NR"));
        }

        [Fact]
        public void Rounding_Functions()
        {
            // 2.45 becomes 2.4 and 2.55 becomes 2.6: a trailing 5 rounds to the even digit.
            Assert.Equal(2.4m, XMathStatistic.ASTMROUND("2.45,1"));
            Assert.Equal(2.6m, XMathStatistic.ASTMROUND("2.55,1"));
            // Without a digits field the result is 0.
            Assert.Equal(0m, XMathStatistic.ASTMROUND("2.55"));

            // 1234.5 to 2 significant figures is 1200, and 0.012345 to 3 is 0.0123; the sign is
            // kept and 0 stays 0.
            Assert.Equal(1200, XMathStatistic.SIGFIG("1234.5,2"));
            Assert.Equal(0.0123, XMathStatistic.SIGFIG("0.012345,3"));
            Assert.Equal(-1200, XMathStatistic.SIGFIG("-1234.5,2"));
            Assert.Equal(0, XMathStatistic.SIGFIG("0,3"));

            // 7 / 2 = 3.5 rounds to 4, giving 8; 5 / 2 = 2.5 rounds to 2, giving 4. Halves go to
            // the even multiple.
            Assert.Equal("8", XMathStatistic.MROUND("7,2"));
            Assert.Equal("4", XMathStatistic.MROUND("5,2"));
            // 1 with multiple 5 is expected as 5, not 0.
            Assert.Equal("5", XMathStatistic.MROUND("1,5"));
            Assert.Equal("0", XMathStatistic.MROUND("7,0"));
            Assert.Equal("-8", XMathStatistic.MROUND("-7,-2"));
            // Mixed signs, a non-numeric value and three fields give an empty string, while a
            // single field gives null.
            Assert.Equal("", XMathStatistic.MROUND("-7,2"));
            Assert.Equal("", XMathStatistic.MROUND("x,2"));
            Assert.Equal("", XMathStatistic.MROUND("1,2,3"));
            Assert.Null(XMathStatistic.MROUND("7"));

            // The value is rounded half-to-even on multiples of 0.1. The third field sets the
            // decimals shown, so 12.3 prints as "12.30".
            Assert.Equal("1.2", XMathStatistic.MROUNDASTM("1.25,0.1,1"));
            Assert.Equal("1.4", XMathStatistic.MROUNDASTM("1.35,0.1,1"));
            Assert.Equal("12.30", XMathStatistic.MROUNDASTM("12.3,0.1,2"));
            Assert.Equal("", XMathStatistic.MROUNDASTM("x,0.1,1"));
            Assert.Null(XMathStatistic.MROUNDASTM("1,0.1"));

            // 7 rounded to a multiple of 2 is 8, printed with 1 decimal; two fields are not enough
            // and give null.
            Assert.Equal("8.0", XMathStatistic.MROUNDASTM_OLD("7,2,1"));
            Assert.Null(XMathStatistic.MROUNDASTM_OLD("7,2"));

            // Halves round to even, as in 2.5 → 2 and 3.5 → 4. A bad value gives "" and a bad
            // digits field gives null.
            Assert.Equal(2.0, XMathStatistic.ROUND("2.5,0"));
            Assert.Equal(4.0, XMathStatistic.ROUND("3.5,0"));
            Assert.Equal(1.23, XMathStatistic.ROUND("1.234,2"));
            Assert.Equal("", XMathStatistic.ROUND("x,1"));
            Assert.Null(XMathStatistic.ROUND("1,x"));

            // Needs three fields; with two the result is null.
            Assert.Equal(1200.0, XMathStatistic.INCSIGFIG("1234,5,2"));
            Assert.Null(XMathStatistic.INCSIGFIG("1234,5"));
        }

        [Fact]
        public void ScientificNotation_And_Scripts()
        {
            // Zeros at the end of a whole number are dropped (1200 → 1.2 x 10³). Digits written
            // after a decimal point are kept, so 103.0 becomes 1.030. A one-digit number has no
            // exponent, and text that is not a number comes back unchanged.
            Assert.Equal("1.2 x 10³", XMathStatistic.ScientificNotation("1200"));
            Assert.Equal("1.25 x 10¹", XMathStatistic.ScientificNotation("12.5"));
            Assert.Equal("1.030 x 10²", XMathStatistic.ScientificNotation("103.0"));
            Assert.Equal("7", XMathStatistic.ScientificNotation("7"));
            Assert.Equal("5 x 10⁻³", XMathStatistic.ScientificNotation("0.005"));
            Assert.Equal("1.25 x 10⁻²", XMathStatistic.ScientificNotation("0.0125"));
            Assert.Equal("abc", XMathStatistic.ScientificNotation("abc"));

            // Digits, minus, plus and equals map to their raised or lowered forms, and the letter
            // x is expected as n.
            Assert.Equal("⁻¹²⁺ⁿ", XMathStatistic.GetSuperScript("-12+x"));
            Assert.Equal("₋₁₂₌ₙ", XMathStatistic.GetSubScript("-12=x"));
        }

        [Fact]
        public void ScientificNotation_NegativeKeepsItsDigits()
        {
            // The minus sign stays in front of the mantissa, for positive and negative exponents
            // alike.
            Assert.Equal("-1.2 x 10³", XMathStatistic.ScientificNotation("-1200"));
            Assert.Equal("-5 x 10⁻³", XMathStatistic.ScientificNotation("-0.005"));
        }

        [Fact]
        public void STDDEV_IsTheSampleDeviation()
        {
            // The text before the parenthesis is ignored. For 2,4,6 the mean is 4 and the squared
            // deviations add to 8; 8 / (3 − 1) = 4, whose root is 2.
            Assert.Equal(2m, XMathStatistic.STDDEV("stddev(2,4,6)"));
            // A non-numeric field is skipped, so the result equals that of 2,4,6.
            Assert.Equal(2m, XMathStatistic.STDDEV("StandardDeviation(2, x, 4,6)"));
            // For 1 to 5, the squares of the deviations add to 10; 10 / 4 = 2.5, and its root is
            // about 1.5811.
            Assert.Equal(1.5811388300841898, (double)XMathStatistic.STDDEV("1,2,3,4,5").Value, 12);
            // A single value leaves n − 1 = 0, so there is no result.
            Assert.Null(XMathStatistic.STDDEV("5"));
        }
    }
}
