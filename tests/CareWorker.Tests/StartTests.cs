using Xunit;

namespace CareWorker.Tests
{
    public class StartTests
    {
        [Fact]
        public void FreshStartShowsSplashThenLoginGuideThenMobileLogin()
        {
            using (var backend = new Backend())
            {
                var run = AppRun.Start(backend, Repo.NewFolder(), "wait 4", "tap Login", "tap NoSuchThing", "quit");
                Assert.Contains("=== SplashPage ===", run.Screens[0]);
                Assert.Contains("=== Login_GuideScreen ===", run.Screens[1]);
                Assert.Contains("[Login]", run.Screens[1]);
                Assert.Contains("=== Mobile_Login ===", run.Screens[2]);
                Assert.Contains("error:", run.Screens[3]);
                Assert.Contains("=== Mobile_Login ===", run.Screens[3]);
            }
        }
    }
}
