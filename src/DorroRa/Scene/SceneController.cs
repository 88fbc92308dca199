/*
 * Drives every scene change in the game by loading and unloading Unity scenes additively and tying
 * each one to a SceneHandler component. sceneInfos pairs each known scene name with its bound
 * handler object, and sceneHandlerList maps scene names to handler components. Each transition
 * follows the same pattern: a Loading scene or a transition overlay is shown, the old scene's
 * handler is released and its scene unloaded, and the next scene is loaded. Most game-entry paths
 * then wait for the OnGameReady notification before calling the stored offLoadingScreenAction to
 * end the loading screen. Callbacks are chained, so each step starts only when the previous
 * handler reports completion.
 */
using System.Collections;
using System.Collections.Generic;
using Momo;
using DorroRa.Data;
using DorroRa.Network;
using DorroRa.Service;
using DorroRa.Service.Contents;
using DorroRa.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DorroRa.Scene
{
	/// <summary>
	/// Scene flow controller reached through the Singleton instance; the static accessors below
	/// read that instance.
	/// </summary>
	public class SceneController : Singleton<SceneController>
	{
		/// <summary>
		/// Handler prefab instantiated by SetSceneData when the active scene has no object named
		/// "SceneHandler".
		/// </summary>
		[SerializeField]
		private GameObject sceneHandlerPrefab;

		/// <summary>
		/// Holds the action returned by LoadingSceneHandler.LoadNextSceneWithManualOff; it is
		/// invoked once and then cleared, by an OnGameReady receiver, ReleaseLoadingScreen or a
		/// success callback.
		/// </summary>
		private System.Action offLoadingScreenAction;

		/// <summary>
		/// Returns null unless Intro is the active scene, so it cannot be used while another
		/// additive scene is active. Lobby and InGame follow the same rule.
		/// </summary>
		public static IntroSceneHandler Intro
		{
			get
			{
				if (IsActiveScene("Intro"))
				{
					return Singleton<SceneController>.Instance.ActiveSceneHandler as IntroSceneHandler;
				}
				return null;
			}
		}

		/// <summary>
		/// Unlike Intro, Lobby and InGame, this ignores the active scene and searches sceneInfos.
		/// It returns null until the Common entry has a bound handler object.
		/// </summary>
		public static CommonSceneHandler Common => Singleton<SceneController>.Instance.GetSceneHandler<CommonSceneHandler>("Common");

		public static LobbySceneHandler Lobby
		{
			get
			{
				if (IsActiveScene("Lobby"))
				{
					return Singleton<SceneController>.Instance.ActiveSceneHandler as LobbySceneHandler;
				}
				return null;
			}
		}

		public static GameSceneHandler InGame
		{
			get
			{
				if (IsActiveScene("Game"))
				{
					return Singleton<SceneController>.Instance.ActiveSceneHandler as GameSceneHandler;
				}
				return null;
			}
		}

		public static LoadingSceneHandler Loading => Singleton<SceneController>.Instance.GetSceneHandler<LoadingSceneHandler>("Loading");

		/// <summary>
		/// Configured scene list; an entry's sceneHandler is filled by SetSceneHandler and set back
		/// to null once that scene's handler has been released during unload.
		/// </summary>
		public SceneInfo[] sceneInfos = new SceneInfo[0];

		[SerializeField]
		private Dictionary<string, SceneHandler> sceneHandlerList = new Dictionary<string, SceneHandler>();

		/// <summary>
		/// Close action returned by Common.TransitionScene, kept until DisappearTransionScene runs
		/// it once.
		/// </summary>
		private System.Action<System.Action> onDisappearTransitionScene;

		/// <summary>
		/// Binds the handler of the scene that is active at startup before loading chapter data and
		/// registering console commands.
		/// </summary>
		private void Start()
		{
			Application.targetFrameRate = 60;
			SetSceneHandler();
			ChapterDataManager.Instance.LoadData();
			DorroRa.Console.ConsoleCommand.RegisterConsoleCommands();
		}

		/// <summary>
		/// Ticks only the handler of the active scene. When Common is the active scene, the Intro
		/// handler is updated instead.
		/// </summary>
		private void Update()
		{
			SceneHandler sceneHandler = ActiveSceneHandler;
			if (Common == sceneHandler)
			{
				sceneHandler = GetSceneHandler("Intro");
			}
			if (sceneHandler != null)
			{
				sceneHandler.UpdateData();
			}
		}

		/// <summary>
		/// Linear search of sceneInfos; entries whose handler object is null are skipped, so a
		/// scene being unloaded yields default(T).
		/// </summary>
		public T GetSceneHandler<T>(string sceneName)
		{
			SceneInfo[] array = sceneInfos;
			foreach (SceneInfo sceneInfo in array)
			{
				if (string.Equals(sceneInfo.sceneName, sceneName) && sceneInfo.sceneHandler != null)
				{
					return sceneInfo.sceneHandler.GetComponent<T>();
				}
			}
			return default(T);
		}

		/// <summary>
		/// Creates a handler from the prefab for a scene that has none, starts it with index 0 and
		/// registers it under the scene name.
		/// </summary>
		public void SetSceneData(string sceneName)
		{
			GameObject gameObject = Object.Instantiate(sceneHandlerPrefab);
			if (gameObject != null)
			{
				gameObject.name = "SceneHanlder_" + sceneName;
				SceneHandler component = gameObject.GetComponent<SceneHandler>();
				component.InitializeSceneHandler();
				component.SetSceneHandler(0, sceneName);
				AddSceneHandler(sceneName, component);
			}
		}

		/// <summary>
		/// Adds the handler or overwrites an existing entry, so reloading a scene replaces its old
		/// handler.
		/// </summary>
		public void AddSceneHandler(string sceneName, SceneHandler handler)
		{
			if (!sceneHandlerList.ContainsKey(sceneName))
			{
				sceneHandlerList.Add(sceneName, handler);
			}
			else
			{
				sceneHandlerList[sceneName] = handler;
			}
			Logger.Log("SceneManager - AddSceneHandler : " + sceneName);
		}

		public SceneHandler GetSceneHandler(string sceneName)
		{
			return sceneHandlerList.Get(sceneName);
		}

		/// <summary>
		/// Keyed by the name of Unity's active scene, which StartSceneLoadAdditive sets after each
		/// additive load.
		/// </summary>
		public SceneHandler ActiveSceneHandler => sceneHandlerList.Get(SceneManager.GetActiveScene().name);

		/// <summary>
		/// Full, non-additive load. The current handler is released first, and the new scene starts
		/// loading only from that handler's unload-complete callback.
		/// </summary>
		public void SceneLoad(string sceneName, System.Action onLoadCompleted)
		{
			if (IsContainSceneInfo
			(
				sceneName
			)
			)
			{
				ActiveSceneHandler.SetUnLoadCompleteDelegateCB
				(
					delegate
					{
						StartCoroutine
						(
							StartSceneLoad
							(
								sceneName,
								onLoadCompleted
							)
						);
					}
				);
				ActiveSceneHandler.ReleaseSceneHandler();
			}
			else
			{
				Debug.Log("Don`t has " + sceneName);
			}
		}

		/// <summary>
		/// Moves from Intro either straight into stage 1 or into the Lobby. Touch input stays
		/// disabled for the whole chain and is turned back on only at the end of the Lobby path.
		/// </summary>
		public void LoadLobbyFromIntro(System.Action onLoadCompleted = null)
		{
			DelegationWorker.Reset();
			TouchController.Enabled = false;
			Common.GetLobbyMainInfo(null, async delegate
			{
				// Lobby path, also the fallback for every failure below: load Lobby additively,
				// initialize it, show the transition, unload Intro, close the transition, then run
				// CheckedLobby.
				System.Action onFailReaction = delegate
				{
					SceneLoadAdditive("Lobby", async delegate
					{
						await Lobby.InitializeLobbyScene();
						onDisappearTransitionScene = Common.TransitionScene(2, delegate
						{
							UnloadScene("Intro", delegate
							{
								Common.SetActiveTopPanel(false, true, true, true);
								Lobby.ButtonSection.SetActive(value: false);
								DisappearTransionScene(delegate
								{
									Lobby.CheckedLobby(delegate
									{
										TouchController.Enabled = true;
										if (onLoadCompleted != null)
										{
											onLoadCompleted();
										}
									});
								});
							});
						});
					});
				};

				// Stage 1 is requested only when its clear grade is 0 or less and at least one
				// heart is owned. For example, a new player with grade 0 and 5 hearts goes
				// straight into the game, while a player who has cleared stage 1 goes to the
				// Lobby.
				bool needRequestService = true;
				if ((int)StageDataHelper.GetStageClearGrade(1) > 0)
				{
					needRequestService = false;
				}
				if (GameService.Inventory[ItemId.Heart].Count == 0)
				{
					needRequestService = false;
				}
				if (needRequestService)
				{
					PlayStage request_contents = default(PlayStage);
					request_contents.StageNo = 1;
					request_contents.UsingBoosterItemIds = new List<ItemId>();
					// On success the server's play sequence, zone and stage number become the
					// current game selection before the game scene loads.
					MPServiceResult result = await Singleton<GameService>.Instance.Request("PlayStage", request_contents);
					if (result.IsSuccess)
					{
						PlayStage response_contents = result.GetContents<PlayStage>();
						Singleton<UserManager>.Instance.userData.GameSequence = response_contents.ResultData.PlaySeq;
						Common.GameMode = GameMode.Normal;
						Common.SelectChapter = response_contents.ResultData.ZoneNo;
						Common.SelectedStageNo = response_contents.StageNo;
						ChapterInfoData chapterInfo = ChapterDataManager.Instance.GetChapterInfo(1);
						if (chapterInfo == null)
						{
							SystemPopupController.ShowSimpleMessage($"SYSTEM ERROR\nNot found chapter info\n( {1} )");
							onFailReaction();
						}
						else
						{
							// Map data is taken from index 0 for stage 1.
							Dictionary<string, object> dict = Common.MapManager.GetStage(0);
							LoadIngameFromIntro(1, chapterInfo, dict, response_contents, delegate
							{
								if (onLoadCompleted != null)
								{
									onLoadCompleted();
								}
							});
						}
					}
					else
					{
						onFailReaction();
					}
				}
				else
				{
					onFailReaction();
				}
			});
		}

		/// <summary>
		/// Runs the stored transition-close action at most once; it does nothing if no transition
		/// is open.
		/// </summary>
		private void DisappearTransionScene(System.Action onComplete = null)
		{
			if (onDisappearTransitionScene != null)
			{
				onDisappearTransitionScene(onComplete);
				onDisappearTransitionScene = null;
			}
		}
		
		/// <summary>
		/// Enters the game from the Lobby behind a transition overlay instead of the Loading scene.
		/// The overlay opens again when OnGameReady fires.
		/// </summary>
		public void LoadIngameFromLobbyFirst(int level_index, ChapterInfoData chapterInfo, Dictionary<string, object> dict, PlayStage stageInfo, System.Action onLoadCompleted = null)
		{
			DelegationWorker.Reset();
			Momo.NotiCenter.Instance.Reset();
			// Declared before the receiver so the lambda can capture it; it is assigned when
			// TransitionScene returns.
			System.Action<System.Action> openVail = null;
			System.Action canceller = null;
			// The receiver unregisters itself through canceller after the overlay has finished
			// opening, so it reacts to a single OnGameReady.
			canceller = Momo.NotiCenter.Instance.RegisterReceiver(
				Momo.NotiCenter.eNotification.OnGameReady,
				(notiName, notiData) =>
				{
					openVail(() =>
					{
						canceller();
					});
				});
			
			openVail = Common.TransitionScene(2, delegate
			{
				SceneController.Common.SetActiveTopPanel(false, true, true, true);
				SceneLoadAdditive("Game", delegate
				{
					UnloadScene("Lobby");
					ReadyToInGame(chapterInfo.ChapterId, level_index, chapterInfo, dict, stageInfo);
					if (onLoadCompleted != null)
					{
						onLoadCompleted();
					}
				});
			});
		}

		/// <summary>
		/// Loads the Loading scene first and then the Game scene through it. The loading screen
		/// stays up until OnGameReady runs offLoadingScreenAction.
		/// </summary>
		public void LoadIngameFromIntro(int stageNo, ChapterInfoData chapterInfo, Dictionary<string, object> dict, PlayStage stageInfo, System.Action onLoadCompleted = null)
		{
			DelegationWorker.Reset();
			System.Action canceller = null;
			Momo.NotiCenter.Instance.Reset();
			canceller = Momo.NotiCenter.Instance.RegisterReceiver(
				Momo.NotiCenter.eNotification.OnGameReady,
				(notiName, notiData) =>
				{
					if (offLoadingScreenAction != null)
					{
						offLoadingScreenAction();
						offLoadingScreenAction = null;
					}
					canceller();
				});
			Singleton<UserManager>.Instance.EnterLobby();
			StartCoroutine( StartSceneLoadAdditive("Loading", async delegate
			{
				// Stage 1 first plays the story cutscene if the stage has one that is not yet
				// checked. It marks the story as seen and unloads Intro while the cutscene runs,
				// then waits on the TaskCompletionSource before showing the loading screen.
				if (stageNo == 1)
				{
					Loading.SetLoadingScreenVisible(false);
					Logger.LogAppTaskTime("Intro Movie Start");
					System.Threading.Tasks.TaskCompletionSource<bool> intro = new System.Threading.Tasks.TaskCompletionSource<bool>();
					Repository.Stage stageData = GameDataExtensions.GetStageData(Repository.Data.player, 1);
					if (stageData.descriptor().has_story() && !stageData.is_checked_story)
					{
						StoryPopupController.OpenStoryCutscene(1, stageData.descriptor().story_ids, false, delegate
						{
							Logger.LogAppTaskTime("Intro Movie Finished");
							intro.SetResult(true);
						});
						StageDataHelper.UpdateCheckStageStoryState(1);
					}
					else
					{
						intro.SetResult(true);
					}
					UnloadScene("Intro");
					await intro.Task;
				}
				Loading.SetLoadingScreenVisible(true);
				Loading.SetLoadingImage("Game", $"Stage{stageNo}");
				Loading.PlayTransition(true, delegate
				{
					// Also runs for stage 1. If Intro's sceneInfos entry is already cleared,
					// UnLoadSceneHandler only invokes the null callback.
					UnloadScene("Intro");
					if (Common != null)
					{
						Common.SetActiveTopPanel(false, true, true, true);
					}
					if (Loading != null)
					{
						// The first callback prepares the stage once Game has loaded; the second
						// reports completion and broadcasts OnGameStart. No server stageInfo is
						// passed on this path.
						offLoadingScreenAction = Loading.LoadNextSceneWithManualOff("Game", delegate
						{
							ReadyToInGame(chapterInfo.ChapterId, stageNo, chapterInfo, dict, null);
						}, delegate
						{
							if (onLoadCompleted != null)
							{
								onLoadCompleted();
							}
							Momo.NotiCenter.Instance.Notify(Momo.NotiCenter.eNotification.OnGameStart);
						});
					}
					else
					{
						Logger.LogError("[SceneController]not found LoadingSceneHandler");
					}
				});
			}));
		}
		

		/// <summary>
		/// Same chain as LoadIngameFromIntro, but it unloads Lobby and waits
		/// waitTimeAfterAdditiveLoadingScene before loading Game.
		/// </summary>
		public void LoadIngameFromLobby(int level_index, ChapterInfoData chapterInfo, Dictionary<string, object> dict, PlayStage? stageInfo)
		{
			DelegationWorker.Reset();
			System.Action canceller = null;
			Momo.NotiCenter.Instance.Reset();
			canceller = Momo.NotiCenter.Instance.RegisterReceiver(
				Momo.NotiCenter.eNotification.OnGameReady,
				(notiName, notiData) =>
				{
					if (offLoadingScreenAction != null)
					{
						offLoadingScreenAction();
						offLoadingScreenAction = null;
					}
					canceller();
				});
			
			StartCoroutine( StartSceneLoadAdditive("Loading", delegate
			{
				Logger.LogAppTaskTime("Loading Additive Complete");
				Loading.SetLoadingImage("Game", $"Stage{level_index}");
				Loading.PlayTransition(true, delegate
				{
					UnloadScene("Lobby");
					if (Loading != null)
					{
						if (Common != null)
						{
							Common.SetActiveTopPanel(false, true, true, true);
						}
						DelegationWorker.CreateReservedJob(Momo.ConstantValues.Times.waitTimeAfterAdditiveLoadingScene, delegate
						{
							offLoadingScreenAction = Loading.LoadNextSceneWithManualOff("Game", delegate
							{
								ReadyToInGame(chapterInfo.ChapterId, level_index, chapterInfo, dict, stageInfo);
							}, delegate
							{
								Momo.NotiCenter.Instance.Notify(Momo.NotiCenter.eNotification.OnGameStart);
							});
						});
					}
					else
					{
						Logger.LogError("[SceneController]not found LoadingSceneHandler");
					}
				});
			}));
		}

		/// <summary>
		/// Returns from Game to Lobby through the Loading scene. onLoadLoadingSceneCompleted runs
		/// after Game is unloaded and the wait has passed, just before Lobby starts loading.
		/// </summary>
		public void LoadLobbyFromIngame(System.Action onLoadLoadingSceneCompleted = null)
		{
			DelegationWorker.Reset();
			StartCoroutine( StartSceneLoadAdditive("Loading", delegate
			{
				Loading.SetLoadingImage("Lobby");
				Loading.PlayTransition(true, delegate
				{
					// Notification receivers are cleared before Game is unloaded.
					Momo.NotiCenter.Instance.Reset();
					UnloadScene("Game");
					DelegationWorker.CreateReservedJob(Momo.ConstantValues.Times.waitTimeAfterAdditiveLoadingScene, delegate
					{
						if (onLoadLoadingSceneCompleted != null)
						{
							onLoadLoadingSceneCompleted();
						}
						offLoadingScreenAction = Loading.LoadNextSceneWithManualOff("Lobby", delegate
						{
							TouchController.Enabled = false;
							ObservableNetworkClient client = Singleton<ObservableNetworkClient>.Instance;
							if (Common != null)
							{
								Common.ShowPopupOnLoading();
								Common.SetActiveTopPanel(false, true, true, true);
								Lobby.ButtonSection.SetActive(value: false);
							}
							// The loading screen is lifted only when the lobby info request
							// succeeds. On failure it stays up until ReleaseLoadingScreen is
							// called.
							Lobby.GetLobbyMainInfo(delegate (bool isSuccess)
							{
								if (isSuccess)
								{
									offLoadingScreenAction();
									offLoadingScreenAction = null;
								}
							});
						}, delegate
						{
							if (null != Common)
							{
								Lobby.CheckedLobby(delegate
								{
									TouchController.Enabled = true;
								});
							}
						});
					});
				});
				// Runs right after PlayTransition is started, without waiting for its callback.
				if (null != Common)
				{
					Common.SetActiveTopPanel(false, true, true, true);
				}
			}));
		}

		/// <summary>
		/// Ends a loading screen still held by offLoadingScreenAction; calling it again does
		/// nothing.
		/// </summary>
		public void ReleaseLoadingScreen()
		{
			if (offLoadingScreenAction != null)
			{
				offLoadingScreenAction();
				offLoadingScreenAction = null;
			}
		}


		/// <summary>
		/// Replaces the running Game scene with a new stage: Game is unloaded and loaded again
		/// behind the Loading scene.
		/// </summary>
		public void LoadAnotherInGameByInGame(int level_index, ChapterInfoData chapterInfo, Dictionary<string, object> dict, PlayStage stageInfo)
		{
			DelegationWorker.Reset();
			System.Action canceller = null;
			Momo.NotiCenter.Instance.Reset();
			canceller = Momo.NotiCenter.Instance.RegisterReceiver(
				Momo.NotiCenter.eNotification.OnGameReady,
				(notiName, notiData) =>
				{
					if (offLoadingScreenAction != null)
					{
						offLoadingScreenAction();
						offLoadingScreenAction = null;
					}
					canceller();
				});
			
			StartCoroutine( StartSceneLoadAdditive("Loading", delegate
			{
				Loading.SetLoadingImage("Game", $"Stage{level_index}");
				Loading.PlayTransition(true, delegate
				{
					UnloadScene("Game");

					// The handler is looked up once here and captured, so the delayed job does not
					// query it again.
					LoadingSceneHandler loading = this.GetSceneHandler<LoadingSceneHandler>("Loading");
					if (loading != null)
					{
						DelegationWorker.CreateReservedJob(Momo.ConstantValues.Times.waitTimeAfterAdditiveLoadingScene, delegate
						{
							offLoadingScreenAction = loading.LoadNextSceneWithManualOff("Game", delegate
							{
								ReadyToInGame(chapterInfo.ChapterId, level_index, chapterInfo, dict, stageInfo);
							}, delegate
							{
								Momo.NotiCenter.Instance.Notify(Momo.NotiCenter.eNotification.OnGameStart);
							});
						});
					}
					else
					{
						Logger.LogError("[SceneController]not found LoadingSceneHandler");
					}
				});
				if (null != Common)
				{
					Common.SetActiveTopPanel(false, true, true, true);
				}
			}));
		}

		/// <summary>
		/// Tears down Lobby, Common and, if still bound, Intro, then loads Intro through the
		/// Loading scene and lifts the loading screen as soon as Intro has loaded.
		/// </summary>
		public void BackToIntroFromLobby()
		{
			DelegationWorker.Reset();
			Momo.NotiCenter.Instance.Reset();
			Singleton<HSPController>.Instance.UnlinkAllSceneHandler();
			// Read before any unloading; the Unity object's bool conversion below is false when no
			// Intro handler is bound.
			IntroSceneHandler introSceneLoaded = this.GetSceneHandler<IntroSceneHandler>("Intro");
			System.Action<LoadingSceneHandler> onUnloadAction = delegate (LoadingSceneHandler loading)
			{
				Logger.Log("Unload scenes");
				UnloadScene("Lobby");
				if (introSceneLoaded)
				{
					UnloadScene("Intro");
				}
				UnloadScene("Common");
				
				Logger.Log("Loading intro scene");
				offLoadingScreenAction = loading.LoadNextSceneWithManualOff("Intro", delegate
				{
					Logger.Log("Intro scene loaded");
					offLoadingScreenAction();
					offLoadingScreenAction = null;
				});
			};

			// An already loaded Loading scene is reused; otherwise it is loaded additively first.
			if (Loading)
			{
				Logger.Log("Loading Scene already loaded");
				onUnloadAction(Loading);
			}
			else
			{
				StartCoroutine(
					StartSceneLoadAdditive("Loading",
						delegate
						{
							Logger.Log("Loading scene loaded");
							Loading.SetLoadingImage("Lobby");
							onUnloadAction(Loading);
						})
				);
			}
		}
		/// <summary>
		/// Like BackToIntroFromLobby but unloads all four content scenes. Scenes without a bound
		/// handler complete immediately in UnLoadSceneHandler.
		/// </summary>
		public void BackToIntroByNetworkError()
		{
			DelegationWorker.Reset();
			Momo.NotiCenter.Instance.Reset();
			Singleton<HSPController>.Instance.UnlinkAllSceneHandler();
			System.Action<LoadingSceneHandler> onUnloadAction = delegate (LoadingSceneHandler loading)
			{
				UnloadScene("Intro");
				UnloadScene("Lobby");
				UnloadScene("Common");
				UnloadScene("Game");
				
				offLoadingScreenAction = loading.LoadNextSceneWithManualOff("Intro", delegate
				{
					offLoadingScreenAction();
					offLoadingScreenAction = null;
				});
			};

			if (Loading)
			{
				if (Common != null)
				{
					Common.ShowPopupOnLoading();
				}
				onUnloadAction(Loading);
			}
			else
			{
				StartCoroutine(
					StartSceneLoadAdditive("Loading",
						delegate
						{
							Loading.SetLoadingImage("Lobby");
							onUnloadAction(Loading);
						})
					);
			}
		}

		/// <summary>
		/// Polls the load operation once per frame, then binds the new active scene's handler. The
		/// completion callback is registered before the handler is started with SetSceneHandler.
		/// </summary>
		private IEnumerator StartSceneLoad(string sceneName, System.Action onLoadCompleted)
		{
			Logger.LogAppTaskTime($"Loading {sceneName} Scene Start");
			
			AsyncOperation async = SceneManager.LoadSceneAsync(sceneName);
			
			while (!async.isDone)
			{
				yield return true;
			}
			
			SetSceneHandler();
			ActiveSceneHandler.SetLoadCompleteDelegateCB(delegate
			{
				if (onLoadCompleted != null)
				{
					onLoadCompleted();
				}
			});
			ActiveSceneHandler.SetSceneHandler(0, sceneName);
			
			Logger.LogAppTaskTime($"Loading {sceneName} Scene Finished");
		}

		/// <summary>
		/// Scene names missing from sceneInfos are only logged and onLoadCompleted never runs.
		/// </summary>
		public void SceneLoadAdditive(string sceneName, System.Action onLoadCompleted)
		{
			if (IsContainSceneInfo(sceneName))
			{
				StartCoroutine(StartSceneLoadAdditive(sceneName, onLoadCompleted));
			}
			else
			{
				Debug.Log("Don`t has " + sceneName);
			}
		}

		private IEnumerator StartSceneLoadAdditive(string sceneName, System.Action onLoadCompleted)
		{
			Logger.LogAppTaskTime($"Loading {sceneName} Scene Additive Start");

			// Waits while a scene of this name still reports a build index other than -1, so a
			// copy that is still loaded is not loaded twice.
			UnityEngine.SceneManagement.Scene oldScene = SceneManager.GetSceneByName(sceneName);
			while (oldScene.buildIndex != -1)
			{
				yield return true;
			}
			
			AsyncOperation async = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
			
			while (!async.isDone)
			{
				yield return true;
			}
			
			// The new scene becomes active so that SetSceneHandler and ActiveSceneHandler resolve
			// to its handler.
			SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));

			SetSceneHandler();
			ActiveSceneHandler.SetLoadCompleteDelegateCB(() =>
			{
				if (onLoadCompleted != null)
				{
					onLoadCompleted();
				}
			});
			ActiveSceneHandler.SetSceneHandler(0, sceneName);
			
			Logger.LogAppTaskTime($"Loading {sceneName} Scene Additive Finished");
		}

		/// <summary>
		/// Exact name match against sceneInfos; it does not check whether a handler is bound.
		/// </summary>
		public bool IsContainSceneInfo(string sceneName)
		{
			for (int i = 0; i < sceneInfos.Length; i++)
			{
				if (sceneInfos[i].sceneName == sceneName)
				{
					return true;
				}
			}
			return false;
		}

		public void UnloadScene(string sceneName, System.Action onUnload = null)
		{
			UnLoadSceneHandler(sceneName, onUnload);
		}

		/// <summary>
		/// Releases the first entry with this name that has a bound handler, and unloads the Unity
		/// scene from that handler's unload-complete callback. If nothing is bound, onUnload runs
		/// synchronously.
		/// </summary>
		private void UnLoadSceneHandler(string sceneName, System.Action onUnload)
		{
			for (int i = 0; i < sceneInfos.Length; i++)
			{
				if (string.Equals(sceneInfos[i].sceneName, sceneName) && null != sceneInfos[i].sceneHandler)
				{
					SceneHandler handler = sceneInfos[i].sceneHandler.GetComponent<SceneHandler>();
					if (handler != null)
					{
						string name = sceneName;
						// Captures i, which is shared by the loop's closures; the return after
						// ReleaseSceneHandler keeps it at the matched index.
						handler.SetUnLoadCompleteDelegateCB(delegate
						{
							sceneInfos[i].sceneHandler = null;
							UnityEngine.SceneManagement.Scene scene = SceneManager.GetSceneByName(name);
							// GetSceneByName yields an invalid scene when none is loaded; in that
							// case only an error is logged and onUnload is never called.
							if (name == scene.name)
							{
								UnloadSceneAsync(scene.buildIndex, onUnload);
							}
							else
							{
								Debug.LogError("[LoadingSceneHandler]Not found Scene - " + name);
							}
						});
						handler.ReleaseSceneHandler();
						return;
					}
				}
			}
			if (onUnload != null)
			{
				onUnload();
			}
		}

		private void UnloadSceneAsync(int buildIndex, System.Action onUnload)
		{
			StartCoroutine(UnloadSceneCoroutine(buildIndex, onUnload));
		}

		private IEnumerator UnloadSceneCoroutine(int buildIndex, System.Action onUnload)
		{
			AsyncOperation asyncOperation = SceneManager.UnloadSceneAsync(buildIndex);
			// Yielding the AsyncOperation resumes the coroutine once the unload has finished.
			yield return asyncOperation;
			if (onUnload != null)
			{
				onUnload();
			}
		}

		/// <summary>
		/// Configures the stage controller and scoreboard for the selected stage, then preloads the
		/// fail, success and transport reward popups and hides them.
		/// </summary>
		private void ReadyToInGame(int zoneNo, int stageNo, ChapterInfoData chapterInfo, Dictionary<string, object> mapData, PlayStage? stageInfo)
		{
			StageControl.instance.mapIndex = stageNo;
			StageControl.instance.SetInGameBgThemesFromChapterInfo(chapterInfo);
			StageControl.instance._stage.Data.InGameMapData = mapData;
			// mapData must contain a "turn" entry convertible to int; the Dictionary indexer
			// throws when the key is missing.
			StageControl.instance.turnInitializer = System.Convert.ToInt32(mapData["turn"]);
			StageControl.instance.TotalChapterCount = Singleton<UserManager>.Instance.ZoneCount;
			// Star thresholds come from the zone table entry for the stage id derived from
			// stageNo.
			Config.Game.ZoneTable.Stage stage = Config.Game.ZoneTable.find_stage(StageDataHelper.StageNoToStageId(stageNo));
			Scoreboard.instance.SetGradePoint(stage.star1, stage.star2, stage.star3);
			
			Singleton<UserManager>.Instance.EnterGame();
			PopupManager.Instance.Initialize();
			PopupManager.Instance.GetController<UIGameResultPopup_Fail>("UIGameResultPopup_Fail", delegate (UIGameResultPopup_Fail popup)
			{
				popup.gameObject.SetActive(false);
			}, "Prefabs/UI/Popup/");
			PopupManager.Instance.GetController<UIGameResultPopup_Success>("UIGameResultPopup_Success", delegate (UIGameResultPopup_Success popup)
			{
				popup.gameObject.SetActive(false);
			}, "Prefabs/UI/Popup/");
			PopupManager.Instance.GetController<TransportRewardPopupController>("UITransportRewardPopupController", delegate (TransportRewardPopupController popup)
			{
				popup.gameObject.SetActive(false);
			}, "Prefabs/UI/Popup/");
		}

		/// <summary>
		/// Binds every unbound sceneInfos entry that matches the active scene, either to the object
		/// named "SceneHandler" or to a new one built from the prefab.
		/// </summary>
		private void SetSceneHandler()
		{
			UnityEngine.SceneManagement.Scene currentScene = SceneManager.GetActiveScene();
			string curSceneName = currentScene.name;
			for (int i = 0; i < sceneInfos.Length; i++)
			{
				if (sceneInfos[i].sceneName == curSceneName && sceneInfos[i].sceneHandler == null)
				{
					GameObject obj = GameObject.Find("SceneHandler");
					if (obj == null)
					{
						SetSceneData(curSceneName);
					}
					else
					{
						sceneInfos[i].sceneHandler = obj;
						if (obj != null)
						{
							// Renaming means a later GameObject.Find("SceneHandler") cannot return
							// this object again and finds the next scene's handler instead.
							obj.name = "SceneHanlder_" + curSceneName;
						}
						AddSceneHandler(curSceneName, obj.GetComponent<SceneHandler>());
					}
				}
			}
		}

		/// <summary>
		/// Ordinal, case-sensitive comparison against the active scene's name.
		/// </summary>
		public static bool IsActiveScene(string sceneName)
		{
			return string.Equals(sceneName, SceneManager.GetActiveScene().name);
		}
	}
}
