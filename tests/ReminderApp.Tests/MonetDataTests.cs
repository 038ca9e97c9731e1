using MonetData.Enum;
using MonetData.Struct;
using Xunit;

namespace ReminderApp.Tests
{
    public class MonetDataTests
    {
        [Fact]
        public void QuoteKeepsSectionsPerPosition()
        {
            QuotePositionType front = (QuotePositionType)1, inside = (QuotePositionType)2;
            Quote quote = new Quote();
            Assert.Null(quote[front]);
            quote[front] = "Happy";
            quote[front] = "Merry";
            quote[inside] = null;
            QuotePositionType[] positions = quote.Positions;
            quote[(QuotePositionType)3] = "later";
            Assert.Equal("Merry", quote[front]);
            Assert.Equal(new[] { front, inside }, positions);
        }
    }
}
