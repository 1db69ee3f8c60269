using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void NewPlayerTapsPlayAndReachesTheMiniGame()
	{
		using var game = new GameHost();
		var mini = game.PlayAsNewPlayer();
		var player = game.Server.Current;
		Assert.Equal(player.Id, _.player.playerData.id);
		Assert.True(game.Sent("RegisterId"));
		Assert.Empty(game.Exceptions.Select(e => e.ToString()));
	}
}
