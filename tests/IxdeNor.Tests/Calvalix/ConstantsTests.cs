/*
 * Tests for the CALVALIX input helpers in Constants. They check that EntryValueToFloat reads
 * numbers written with a dot or a comma, with spaces around them, and that it returns negative
 * codes that keep empty input apart from text that is not a usable number. They also check the
 * minimum shape that IsValidEmail accepts.
 */
using IxdeNor.Helpers.CALVALIX;
using Xunit;

namespace IxdeNor.Tests.Calvalix
{
    public class ConstantsTests
    {
        [Theory]
        [InlineData("12", 12f)]
        [InlineData(" 0.036 ", 0.036f)]
        [InlineData("1,5", 1.5f)]
        [InlineData("0", 0f)]
        public void EntryValueToFloatReadsNumbersWithEitherDecimalSign(string text, float expected)
        {
            // The final 4 is the number of decimal places Assert.Equal compares, so float rounding
            // such as in 0.036 does not fail the test.
            Assert.Equal(expected, Constants.EntryValueToFloat(text, 2), 4);
        }

        [Fact]
        public void EntryValueToFloatTellsEmptyFromNotANumber()
        {
            // HouseViewModel reads -1 as "not completed" and -2 or lower as "invalid number".
            Assert.Equal(-1f, Constants.EntryValueToFloat(null, 2));
            Assert.Equal(-1f, Constants.EntryValueToFloat("  ", 2));
            // Negative numbers, NaN and Infinity are rejected like text that is not a number, so
            // each one must come back at -2 or lower.
            foreach (string text in new[] { "abc", "1.2.3", "-4", "NaN", "Infinity" })
            {
                Assert.True(Constants.EntryValueToFloat(text, 2) <= -2, text);
            }
        }

        [Fact]
        public void IsValidEmailNeedsOneAtAndADottedDomain()
        {
            Assert.True(Constants.IsValidEmail("jan.peeters@example.be"));
            // Each case breaks one rule: no at sign, a doubled at sign, a space, no dot in the
            // domain, a trailing dot, or nothing before the at sign.
            foreach (string email in new[] { null, "", "jan", "jan@example", "jan@@example.be", "jan @example.be", "jan@example.", "@example.be" })
            {
                Assert.False(Constants.IsValidEmail(email), email ?? "null");
            }
        }
    }
}
