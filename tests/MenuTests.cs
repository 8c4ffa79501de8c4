using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void PlayLeadsToThePlanetMenu()
    {
        Run("click 640 360");
        Assert.Equal("planetMenu", Scene);
    }
}
