/*
 * Checks DPIHelper's conversions between device pixels and WPF units, and how Quote keeps one
 * section per position.
 */
using MonetData.Enum;
using MonetData.Struct;
using Xunit;

namespace ReminderApp.Tests
{
    public class MonetDataTests
    {
        [Fact]
        public void DpiHelperConvertsBetweenDeviceAndWpfPixels()
        {
            int dpi = PAShell.Helper.DPIHelper.DPI;
            // At the system DPI, dpi device pixels equal 96 WPF units, and the reverse conversion
            // holds too.
            Assert.Equal(96.0, PAShell.Helper.DPIHelper.D2WPF(dpi));
            Assert.Equal(dpi, PAShell.Helper.DPIHelper.WPF2D(96.0));
            // Each value scales by dpi / 96 and loses its fraction: 0.4 and 0.5 become 0, 96.5
            // becomes dpi and 192 becomes 2 * dpi.
            Assert.Equal(new System.Drawing.Rectangle(0, dpi, 2 * dpi, 0), PAShell.Helper.DPIHelper.WPF2D(0.4, 96.5, 192, 0.5));
        }

        [Fact]
        public void QuoteKeepsSectionsPerPosition()
        {
            QuotePositionType front = (QuotePositionType)1, inside = (QuotePositionType)2;
            Quote quote = new Quote();
            Assert.Null(quote[front]);
            quote[front] = "Happy";
            quote[front] = "Merry";
            quote[inside] = null;
            // Setting front twice keeps one entry with the last value. Inside counts even though
            // it holds null. The snapshot taken here does not gain position 3 when that is set
            // later.
            QuotePositionType[] positions = quote.Positions;
            quote[(QuotePositionType)3] = "later";
            Assert.Equal("Merry", quote[front]);
            Assert.Equal(new[] { front, inside }, positions);
        }
    }
}
