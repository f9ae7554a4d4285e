using Xunit;

public class BuildTests
{
    [Fact]
    public void BootSceneLaysOut()
    {
        var root = TestEnv.Boot("http://127.0.0.1:1");
        Assert.NotNull(root.GetComponent<initialize>());
        Assert.NotNull(SceneMgr.Instance);
    }
}
