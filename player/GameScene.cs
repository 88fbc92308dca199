// The Game scene's builder: the stage's root objects (see Scenes.cs for the wiring helpers).
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static void Game()
		{
			var game = Handler<GameSceneHandler>();
			var stage = (Stage)Get(game, "stage");
			Build<StageControl>("StageControl", null, 0)._stage = stage;
			Root<Scoreboard>("Scoreboard");
		}
	}
}
