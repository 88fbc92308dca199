// The Game scene's builder: the stage's root objects (see Scenes.cs for the wiring helpers), as the scene wired
// in the editor had them: the cell camera, the board anchor, the object pool, the HUD, the score board, StageControl
// with its background controller and the Stage with the cell prefab.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DorroRa.InGame;
using Momo;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player
{
	public static partial class Scenes
	{
		// The layer of the board's columns (Stage.ResetBaseHold), seen by the cell camera alone.
		const int BoardLayer = 14;

		static void Game()
		{
			var game = Build<GameSceneHandler>("SceneHandler", null, 0);
			var stage = BuildStage();
			Set(game, "stage", stage);
			Set(game, "inGameUI", stage.GetComponentInParent<InGameUIController>() ?? Object.FindObjectOfType<InGameUIController>());
			Fill(game, game.gameObject, 1, 0);
		}

		// Everything of the Game scene but its handler; the objects wake in the order Unity's scene load gives
		// (the stage's controls and HUD exist before any Awake runs, as the scene is built deferred).
		public static Stage BuildStage()
		{
			// The vehicle prefabs (Prefabs/Transport/car_<id>) carry a TransportController whose Momo plays a clip
			// of each TransportController.AnimationIndex.
			foreach (int id in DorroRa.Config.Game.CarTable.list.Select(c => c.type).Append((int)DorroRa.ItemId.TransportEmpty))
			{
				EngineHost.PrefabComponentNames["car_" + id] = nameof(TransportController);
				var car = Resources.Load<TransportController>("Prefabs/Transport/car_" + id);
				if (car == null || car.IsMomoAni)
					continue;
				car.IsMomoAni = true;
				var momo = (Animation)Get(car, "momoAni");
				for (int i = 0; i < MomoClipCount; i++)
					momo.AddClip(new AnimationClip { name = "Momo" + i }, "Momo" + i);
			}

			// The vehicle's skill intro (SkillEffectPopup): its root plays the in and out clips around the skill.
			EngineHost.PrefabComponentNames["SkillIntro_SkillActive"] = nameof(UISkillIntro);
			var intro = Resources.Load<UISkillIntro>("Prefabs/UI/Popup/SkillIntro_SkillActive");
			foreach (string clip in new[] { "Anim_SkillActive_In", "Anim_SkillActive_Out" })
				intro.rootAnimation.AddClip(new AnimationClip { name = clip }, clip);

			// The popups of a stage, each with the panel that a popup prefab has on its root.
			foreach (var popup in InGamePopups)
			{
				EngineHost.PrefabBuilders.TryAdd(popup, PopupParts);
				var prefab = Resources.Load<GameObject>(popup);
				if (prefab.GetComponent<UIPanel>() == null)
					prefab.AddComponent<UIPanel>();
			}

			var cameraObject = Child(null, "BaseHoldCamera");
			var camera = cameraObject.AddComponent<Camera>();
			cameraObject.AddComponent<tk2dCamera>();
			camera.cullingMask = 1 << BoardLayer;

			var flyweights = Build<Flyweights>("Flyweights", null, 0);
			var control = Build<StageControl>("StageControl", null, 0);
			var background = control.gameObject.AddComponent<InGameBgController>();

			var anchor = Child(null, "Anchor");
			anchor.layer = BoardLayer;
			anchor.AddComponent<GameObjectShaker>();

			var stage = Build<Stage>("Stage", null, 0);
			Set(stage, "_flyweights", flyweights);
			Set(stage, "_controls", control);
			Set(stage, "_anchor", anchor.transform);
			Set(stage, "shockAnimationCurve", AnimationCurve.EaseInOut(0f, 0f, 1f, 1f));
			stage._baseholdPrefab = CellPrefab();
			stage.BaseHoldCamera = camera;
			control._stage = stage;

			var scoreboard = Build<Scoreboard>("Scoreboard", null, 0);
			var roots = new List<Component> { flyweights, control, stage, scoreboard, camera };
			Set(flyweights, "_templates", Templates(flyweights.transform, roots));
			roots.Add(InGameUI(roots));
			Wire(background, background.gameObject, 1, roots);
			Wire(scoreboard, scoreboard.gameObject, 2, roots);
			Wire(stage, stage.gameObject, 1, roots);
			return stage;
		}

		const int MomoClipCount = 14;

		// Pooled prefabs whose component is not named as the prefab, and those the stage asks the pool for by a name
		// that PrefabNames does not hold.
		static readonly Dictionary<string, string> poolComponents = new Dictionary<string, string>
		{
			{ "RocketBurst", nameof(RocketBurstEffect) },
			{ "BaseholdMarker", nameof(BaseHoldMarker) },
			{ "OverrayColoredBlock", nameof(tk2dSprite) },
			{ "AddativeEffectSprite", nameof(tk2dSprite) },
			{ "BlendingEffectSprite", nameof(tk2dSprite) },
			{ "WhiteningBlockSprite", nameof(tk2dSprite) },
			{ "OverrayEffectSprite", nameof(tk2dSprite) },
			{ "VertexColorAniEffect", nameof(tk2dSpriteAnimator) },
			{ "AddativeColorAniEffect", nameof(tk2dSpriteAnimator) },
			// The in-game items' effects (Stage.InGameItemBase.ItemEffectPrefabPath).
			{ "RayGun", nameof(StageItemEffectObject_RayGun) },
			{ "Transporter", nameof(StageItemEffectObject_Transporter) },
			{ "MagicBomb", nameof(StageItemEffectObject) },
			// A booster's throw onto its cell at the stage's start (Stage.SpecialBlockThrow).
			{ "BoostItem", nameof(MomoEffect_BoostItem) },
		};
		static readonly string[] poolExtras =
		{
			"OverrayColoredBlock", "BombExplosion", "RocketBurst", "ScorePopup", "BoomBallBurst", "BombBallBurst", "TargetBallBurst",
			"DoubleTargetBallBurst", "DoubleBombballBurst", "DoubleBombBurst", "DoubleRainbowBalllBurst", "DoubleRocketBurst", "BigRocketBurst",
			"RayGun", "Transporter", "MagicBomb", "BaseHoldSelectionMarkInTool",
		};

		// The pooled effects: the special blocks' bursts, the target ball's flying blocks, and the plain effects.
		static string EffectComponent(string name) =>
			name.EndsWith("_FlyingObject") ? nameof(MomoEffect_FlyingObject)
			: name.EndsWith("Burst") ? nameof(SpecialBlockBurstEffect)
			: nameof(MomoEffectBase);

		static readonly string[] InGamePopups =
		{
			"Tutorial/TutorialPopup",
			"Prefabs/UI/Popup/MissionInfoPopupController",
			"Prefabs/UI/Popup/ContinuePopupController",
			"Prefabs/UI/Popup/UIGameResultPopup_Success",
			"Prefabs/UI/Popup/UIGameResultPopup_Fail",
			"Prefabs/UI/Popup/InGamePausePopupController",
			"Prefabs/UI/Popup/ConfirmQuitPopupController",
			"Prefabs/UI/Popup/InGameItemUsePopup",
			"Prefabs/UI/Popup/PurchaseInGameItemPopup",
			"Prefabs/UI/Popup/InGameHelpPopupController",
			"Prefabs/UI/Popup/InGameToolTipPopupController",
			"Prefabs/UI/Popup/UITransportRewardPopupController",
			"Prefabs/UI/Popup/SkillEffectPopup",
		};

		// The popups' parts that the blank placeholder leaves out: each buy button's own button, the start popup's
		// booster item's parts, a mission board's item, the tooltips, the open animation, and the success
		// popup's three result stars, its star box's parts and the box's star for each medal (bronze, silver, gold).
		static void PopupParts(GameObject go)
		{
			// A mission board's item (an icon and its count), the prefab it copies for each mission.
			foreach (var board in go.GetComponentsInChildren<DorroRa.UI.UIMissionInfoBoard>(true))
			{
				var item = board.MissionPrefab.GetComponent<DorroRa.UI.UIMissionItem_NGUI>() ?? board.MissionPrefab.AddComponent<DorroRa.UI.UIMissionItem_NGUI>();
				Fill(item, item.gameObject, 1, 0);
				board.MissionPrefab.SetActive(false);
			}
			// A tooltip for each locked item, its balloon (with the unlock level) hidden until it is shown.
			if (go.GetComponent<InGameToolTipPopupController>() is InGameToolTipPopupController tips)
			{
				tips.toolTipInfos = Enum.GetValues(typeof(InGameToolTipPopupController.ToolTipType)).Cast<InGameToolTipPopupController.ToolTipType>()
					.Select(type => new InGameToolTipPopupController.ToolTipInfo { type = type, toolTip = ToolTip(tips.root, type.ToString()) }).ToList();
				go.AddComponent<ToolTipsShown>();
			}
			// A buy button starts disabled: InitializedButton enables it, which hands its callback to its button.
			foreach (var buy in go.GetComponentsInChildren<DorroRa.UI.UIBuyButton>(true))
			{
				Fill(buy, buy.gameObject, 1, 0);
				buy.enabled = false;
			}
			// A booster's unlock level is written on its lock, which hides with it.
			foreach (var booster in go.GetComponentsInChildren<GameStartPopupItem>(true))
			{
				Fill(booster, booster.gameObject, 1, 0);
				((UILabel)Get(booster, "lockUntil")).transform.SetParent(((GameObject)Get(booster, "lockIconObject")).transform, false);
			}
			// Its open animation: the popup itself shown, one step that ends at once.
			var states = go.GetComponent<PopupController>() is PopupController popup ? (List<PopupController.AnimationState>)Get(popup, "_stateList") : null;
			if (states != null && !states.Any(st => st.stateName == "open"))
			{
				var open = new PopupController.AnimationState { stateName = "open" };
				open.AddTemplateAtHead();
				open.GetTemplate(0)._prefab = go;
				open.GetTemplate(0)._animationList = new Animation[0];
				open.GetTemplate(0)._isActive = true;
				// The mission popup is a notice that closes itself when its open animation ends: the animation's time.
				if (go.GetComponent<MissionInfoPopupController>() != null)
					open.GetTemplate(0)._delay = 1.5f;
				states.Add(open);
			}
			var success = go.GetComponent<DorroRa.UI.UIGameResultPopup_Success>();
			if (success == null)
				return;
			var objects = Get(success, "successPopupObjects");
			var box = (DorroRa.UI.UIStarBoxButtonInResultPopup)Get(Get(objects, "normalPopupObjects"), "StarBox");
			box.StarBoxAnimator = box.gameObject.AddComponent<Animator>();
			box.gameObject.AddComponent<StarBoxStates>();
			Fill(box, box.gameObject, 1, 0);
			var medals = Enum.GetNames(typeof(DorroRa.UI.UIStarBoxButtonInResultPopup.StarType));
			box.StarPointList = medals.Select(m => Child(box.transform, m)).ToArray();
			Set(objects, "stars", medals.Select(m => Build<DorroRa.UI.UIGameResultStar>("Star" + m, go.transform, 1)).ToArray());
		}

		static DorroRa.UI.UIInGameToolTip ToolTip(Transform parent, string name)
		{
			var tip = Build<DorroRa.UI.UIInGameToolTip>(name, parent, 1);
			var balloon = (GameObject)Get(tip, "balloon");
			tip.descText.transform.SetParent(balloon.transform, false);
			balloon.SetActive(false);
			return tip;
		}

		// A story's cuts, which a touch (or the end of the one before) shows one by one: each a picture that plays its clip.
		const int StoryCuts = 4;

		static void StoryPopup(GameObject go)
		{
			var story = go.GetComponent<StoryPopupController>();
			story.TouchAnimations = Enumerable.Range(1, StoryCuts).Select(i =>
			{
				var cut = Child(go.transform, "Cut" + i);
				cut.AddComponent<UITexture>().mainTexture = Resources.Load<Texture2D>("Prefabs/StoryToon/" + go.name + "_" + i);
				return cut.AddComponent<Animation>();
			}).ToList();
		}

		// The tooltip popup holds nothing but its balloons: once the one shown hides (after its seconds, or at a
		// second tap), the popup closes through its own handler, as its balloon's ending does in the prefab.
		class ToolTipsShown : MonoBehaviour
		{
			void Update()
			{
				var tips = GetComponent<InGameToolTipPopupController>();
				if (PopupManager.Instance.CurrentPopupName == name && !tips.toolTipInfos.Any(info => ((GameObject)Get(info.toolTip, "balloon")).activeSelf))
					tips.OnClosePopup();
			}
		}

		// The star box's animator controller as its asset had it: a trigger enters its state, which the state's
		// UIStarBoxStateBehaviour relays to the box, and the state ends (the relay again) when its clip does.
		class StarBoxStates : MonoBehaviour
		{
			DorroRa.UI.UIStarBoxButton.AnimatorParam? state;
			float ends;

			void Update()
			{
				var box = GetComponent<DorroRa.UI.UIStarBoxButton>();
				var animator = box.StarBoxAnimator;
				if (state != null && Time.time >= ends)
				{
					var done = state.Value;
					state = null;
					box.OnAnimationStateExit(done);
				}
				if (state != null || animator == null || !animator.enabled)
					return;
				foreach (DorroRa.UI.UIStarBoxButton.AnimatorParam trigger in Enum.GetValues(typeof(DorroRa.UI.UIStarBoxButton.AnimatorParam)))
					if (trigger != DorroRa.UI.UIStarBoxButton.AnimatorParam.IsMax && animator.GetBool(trigger.ToString()))
					{
						animator.ResetTrigger(trigger.ToString());
						state = trigger;
						ends = Time.time + 0.5f;
						box.OnAnimationStateEnter(trigger);
						return;
					}
			}
		}

		// A board cell: the BaseHold with the collider that Stage.SelectBaseHold's raycast hits.
		static BaseHold CellPrefab()
		{
			var prefab = Resources.Load<GameObject>("Prefabs/InGame/BaseHold");
			prefab.layer = BoardLayer;
			if (prefab.GetComponent<BoxCollider2D>() == null)
				prefab.AddComponent<BoxCollider2D>().size = new Vector2(Stage.BASE_DIS_X, Stage.BASE_DIS_Y);
			return prefab.GetComponent<BaseHold>();
		}

		// The pool's templates: a prefab for each name of PrefabNames (the pool finds them by prefab name).
		// The prefabs sit under an inactive holder, wired as the prefabs were (their parts' own parts too).
		static List<Flyweights.Template> Templates(Transform pool, List<Component> roots)
		{
			var holder = Child(pool, "Templates");
			holder.SetActive(false);
			var templates = new List<Flyweights.Template>();
			var seen = new HashSet<string>();
			foreach (var p in poolComponents)
				EngineHost.PrefabComponentNames.TryAdd(p.Key, p.Value);
			foreach (var type in new[] { typeof(PrefabNames), typeof(PrefabNames.Effect) })
				foreach (var f in type.GetFields(BindingFlags.Public | BindingFlags.Static))
					if (f.FieldType == typeof(string) && f.GetValue(null) is string name)
					{
						if (type == typeof(PrefabNames.Effect))
							EngineHost.PrefabComponentNames.TryAdd(name, EffectComponent(name));
						seen.Add(name);
					}
			foreach (var name in seen.Concat(poolExtras).Distinct())
			{
				if (name.EndsWith("Burst"))
					EngineHost.PrefabComponentNames.TryAdd(name, EffectComponent(name));
				var prefab = Object.Instantiate(Resources.Load<GameObject>(name), holder.transform);
				prefab.name = name;
				foreach (var c in prefab.GetComponents<MonoBehaviour>())
					if (c.GetType().Assembly == typeof(Stage).Assembly)
						Wire(c, prefab, 2, roots);
				templates.Add(new Flyweights.Template { prefab = prefab, initialSize = 0 });
			}
			// The jewel's body plays a clip of each JewelAnimator kind (their lengths are read from the first jewel);
			// its pivot shakes.
			var jewel = templates.Select(t => t.prefab.GetComponent<Jewel>()).First(j => j != null);
			if (jewel.Pivot.GetComponent<GameObjectShaker>() == null)
				jewel.Pivot.gameObject.AddComponent<GameObjectShaker>();
			foreach (JewelAnimator.eAniType kind in Enum.GetValues(typeof(JewelAnimator.eAniType)))
				if (kind != JewelAnimator.eAniType.Unknown)
					jewel._animation.AddClip(new AnimationClip { name = kind.ToString() }, kind.ToString());
			foreach (var effect in templates.Select(t => t.prefab.GetComponent<StageItemEffectObject>()).Where(e => e != null))
				ItemEffect(effect);
			foreach (var boost in templates.Select(t => t.prefab.GetComponent<MomoEffect_BoostItem>()).Where(e => e != null))
				BoostEffect(boost);
			// The jewel that flies to the mission board: its body plays the casting clip, whose end starts the flight.
			foreach (var flying in templates.Select(t => t.prefab.GetComponent<DorroRa.InGame.JewelForMission>()).Where(j => j != null))
				if (flying.GetComponentInChildren<Animation>(true) == null)
					Child(flying.transform, "body").AddComponent<Animation>().AddClip(new AnimationClip { name = "Block_MissionMatch" }, "Block_MissionMatch");
			return templates;
		}

		// A booster's throw: its body plays the effect's clip, whose event midway (relayed by the body's
		// PlayAnimationEvent) hands the special to the cell.
		static void BoostEffect(MomoEffect_BoostItem effect)
		{
			effect.animationClip = effect.name;
			var clip = new AnimationClip { name = effect.name };
			clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = nameof(DorroRa.InGame.PlayAnimationEvent.OnEvent) });
			effect.bodyAnimation.AddClip(clip, clip.name);
			effect.bodyAnimation.gameObject.AddComponent<DorroRa.InGame.PlayAnimationEvent>();
		}

		// An item's effect: its body plays the effect's clip (a gun its in and out clips), and a gun stands at one of the
		// places around the board (left and right, below and above), the one farthest from its target.
		static void ItemEffect(StageItemEffectObject effect)
		{
			effect.animationClip = effect.name;
			var gun = effect as StageItemEffectObject_RayGun;
			foreach (string clip in gun != null ? new[] { effect.name + "_In", effect.name + "_Out" } : new[] { effect.name })
				effect.bodyAnimation.AddClip(new AnimationClip { name = clip }, clip);
			if (gun == null)
				return;
			float left = -Stage.BASE_DIS_X * 2, right = Stage.BASE_DIS_X * (Stage.MAX_BASE_WIDTH + 1);
			float below = -Stage.BASE_DIS_Y * 2, above = Stage.BASE_DIS_Y * (Stage.MAX_BASE_HEIGHT + 1);
			gun.rayGunPositionList = new[] { (left, below), (right, below), (left, above), (right, above) }
				.Select(p => new StageItemEffectObject_RayGun.ObjectPosition { position = new Vector3(p.Item1, p.Item2), scale = Vector3.one }).ToList();
		}

		// The HUD: its panels filled as the prefab had them; the buttons under one parent, each a tk2d button.
		static InGameUIController InGameUI(List<Component> roots)
		{
			var ui = Build<InGameUIController>("InGameUIController", null, 0);
			var go = ui.gameObject;
			ui.InGameCamera = Child(go.transform, "InGameCamera").AddComponent<Camera>();
			var buttons = Child(go.transform, "Buttons").transform;
			ui.Buttons.PauseButton = Child(buttons, "PauseButton").AddComponent<tk2dUIItem>();
			ui.Buttons.MomoPunch = ItemButton(buttons, "MomoPunch");
			ui.Buttons.DanmaArms = ItemButton(buttons, "DanmaArms");
			ui.Buttons.SamBomb = ItemButton(buttons, "SamBomb");
			Set(ui, "_missionLayout", MissionLayout(go.transform, roots));
			Wire(ui, go, 3, roots);
			// The tutorial's preview board is shown only while a tutorial plays it.
			ui.uiTutorialSimulation.gameObject.SetActive(false);
			// The vehicle parks (a clip of its root) beside Momo when one is ridden.
			var momo = (DorroRa.UI.UIMomoObject)Get(ui, "uiMomo");
			momo.parkedCarRoot.gameObject.AddComponent<Animation>();
			if (ui.Transports.GaugeTouchHandler.GetComponent<tk2dUIItem>() == null)
				ui.Transports.GaugeTouchHandler = ui.Transports.GaugeTouchHandler.gameObject.AddComponent<tk2dUIItem>();
			return ui;
		}

		// The mission board: the score panel and four clear panels, parked in a pool, and the anchors that lay out
		// one to four of them.
		static InGameUIMissionLayout MissionLayout(Transform parent, List<Component> roots)
		{
			var layout = Build<InGameUIMissionLayout>("MissionLayout", parent, 0);
			var t = layout.transform;
			Set(layout, "_missionObjPool", Child(t, "MissionObjPool").transform);
			var goal = Build<UIMissionGoalScore>("GoalScore", t, 0);
			Wire(goal, goal.gameObject, 2, roots);
			Set(layout, "_goalScore", goal.transform);
			var clears = new Transform[4];
			for (int i = 0; i < clears.Length; i++)
			{
				var clear = Build<UIMissionClearItem_tk2d>("MissionClear" + i, t, 0);
				Wire(clear, clear.gameObject, 2, roots);
				clears[i] = clear.transform;
			}
			Set(layout, "_missionClears", clears);
			for (int n = 1; n <= 4; n++)
				Set(layout, "_mission" + n, Enumerable.Range(0, n).Select(i => Child(t, "Mission" + n + "_" + i).transform).ToArray());
			return layout;
		}

		static UIInGameItem ItemButton(Transform parent, string name)
		{
			var go = Child(parent, name);
			var button = go.AddComponent<tk2dUIItem>();
			var item = go.AddComponent<UIInGameItem>();
			item.uiButton = button;
			item.ShopTag = Child(go.transform, "ShopTag");
			item.ShopTag.AddComponent<tk2dSprite>();
			item.LockTag = Child(go.transform, "LockTag");
			item.LockTag.AddComponent<tk2dSprite>();
			Fill(item, go, 1, 0);
			return item;
		}

		// As Fill, but a field whose type is one of the scene's own root objects gets that object, as the scene
		// referenced it, not a copy of its own.
		static void Wire(object target, GameObject owner, int depth, List<Component> roots, int nesting = 0)
		{
			foreach (var f in SerializedFields(target.GetType()))
			{
				var type = f.FieldType;
				object value = f.GetValue(target);
				if (value != null && !(value is Object) && nesting < 2 && IsSerializableClass(type))
				{
					Wire(value, owner, depth, roots, nesting + 1);
					continue;
				}
				if (value is Object existing && existing)
				{
					// A part the placeholder already made (a blank child) is wired as the prefab wired it, too.
					if (depth > 0 && existing is MonoBehaviour part && part.GetType().Assembly == typeof(Stage).Assembly && part.transform.parent == owner.transform)
						Wire(part, part.gameObject, depth - 1, roots);
					continue;
				}
				var shared = roots.FirstOrDefault(r => type.IsInstanceOfType(r) && type != typeof(Component) && type != typeof(MonoBehaviour));
				if (shared != null)
				{
					f.SetValue(target, shared);
					continue;
				}
				// The board's objects (cells, jewels) are made while playing, never by the scene.
				if (depth <= 0 || typeof(StageObject).IsAssignableFrom(type))
					continue;
				if (Part(target, f, owner) is Component c && type.Assembly == typeof(Stage).Assembly)
					Wire(c, c.gameObject, depth - 1, roots);
			}
		}
	}
}
