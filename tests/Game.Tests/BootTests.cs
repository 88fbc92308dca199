using System;
using System.IO;
using System.Threading.Tasks;
using DorroRa.Scene;
using DorroRa.Service;
using DorroRa.Service.Contents;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// The start as player/ joins it: the scenes it registers, CorpLogo first, then the game's own boot.
	[Collection("engine")]
	public class BootTests : IDisposable
	{
		readonly string dataPath = Path.Combine(Path.GetTempPath(), "boottests-" + Guid.NewGuid().ToString("N"));

		public BootTests()
		{
			// No game server: the login stays local.
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9/v1_0/");
		}

		public void Dispose()
		{
			EngineHost.Reset();
		}

		// A start of the program on this device's data, run until `reached` holds (at most 60 s of frames).
		void Start(Func<bool> reached)
		{
			EngineHost.Reset();
			EngineHost.DataPath = dataPath;
			Player.Scenes.Register();
			SceneManager.LoadScene("CorpLogo");
			for (int i = 0; i < 30 * 60 && !reached(); i++)
			{
				// The story before stage 1 waits for a touch on the screen.
				if (i % 30 == 0 && UnityEngine.Object.FindObjectOfType<StoryPopupController>() != null)
				{
					storyShown = true;
					Input.HostPointer(Vector3.zero, true);
					Input.HostPointer(Vector3.zero, false);
				}
				EngineHost.Step();
			}
		}

		bool storyShown;

		static bool Loaded(string scene) => SceneManager.GetSceneByName(scene).IsValid();

		static T Wait<T>(Task<T> task)
		{
			for (int i = 0; i < 30 * 30 && !task.IsCompleted; i++)
				EngineHost.Step();
			Assert.True(task.IsCompleted, "timed out");
			return task.Result;
		}

		[Fact]
		public void AFirstStartGoesIntoStageOneAndTheNextIntoTheLobby()
		{
			Start(() => SceneController.IsActiveScene("Game") && StageControl.instance != null && !Loaded("Intro"));

			Assert.True(storyShown);
			Assert.True(SceneController.IsActiveScene("Game"));
			Assert.Equal(1, StageControl.instance.mapIndex);
			Assert.Equal(1, SceneController.Common.SelectedStageNo);
			Assert.False(Loaded("Intro"));
			Assert.Equal(4, GameService.Inventory[DorroRa.ItemId.Heart].Count);

			// The stage's clear, as the board sends it.
			var clear = Wait(GameService.Instance.Request("ClearStage", new ClearStage
			{
				GameSeq = Singleton<UserManager>.Instance.userData.GameSequence,
				Score = 3000,
				MissionFailInfo = new System.Collections.Generic.List<FailMissionInfo>(),
				Statistics = new StageStatistics(),
			}));
			Assert.True(clear.IsSuccess, clear.Code.ToString());

			Start(() => SceneController.IsActiveScene("Lobby") && !Loaded("Intro") && TouchController.Enabled);

			Assert.True(SceneController.IsActiveScene("Lobby"));
			Assert.False(Loaded("Intro"));
			Assert.False(Loaded("Game"));
			Assert.Equal(1, ChapterManager.Instance.ChapterID);
		}
	}
}
