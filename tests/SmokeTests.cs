using UnityEngine;
using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void TableStartsWithPlayer1ToMove()
    {
        LoadTable(session.eTypeGame.ai);
        Assert.Equal(Players.Player1, Players.CurrentPlayer);
        Assert.Equal("Trener", Players.Player2.Name);
        Assert.Empty(Engine.Errors);
    }
}
