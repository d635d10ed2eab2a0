using UnityHost;
using Xunit;

namespace Tests
{
    public class StartupTests
    {
        [Fact]
        public void AwakeSceneWithNoWebServiceShowsTheCannotConnectPopup()
        {
            Harness.Start();
            Assert.Equal("AwakeScene", Engine.ActiveSceneName);
            Assert.True(Harness.RunUntil(() => Harness.Shows("Internet")), string.Join("\n", Engine.Show(null)));
            Assert.Equal("AwakeScene", Engine.ActiveSceneName);
        }
    }
}
