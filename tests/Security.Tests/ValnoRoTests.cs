using Aladdin.HASP;
using ValnoRo;
using Xunit;

namespace Security.Tests
{
    public class ValnoRoTests
    {
        [Theory]
        [InlineData(4)]    // a feature with its own challenge set
        [InlineData(1000)] // a feature with none, which gets the fixed definition
        public void ChallengeFeature_FailsWithNoKeyAttached(int featureId)
        {
            Assert.False(Challenges.ChallengeFeature(new Hasp(new HaspFeature(featureId))));
        }
    }
}
