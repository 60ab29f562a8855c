using BelmeTo;
using Xunit;

namespace Security.Tests.P002
{
    public class SmokeTests
    {
        [Fact]
        public void Placeholder() { Assert.True(true); }
    }
}
