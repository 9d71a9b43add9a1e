/*
 * Runs the arena screen: it registers itself with UIManager, shows or hides its panels, and moves
 * between the slots view, quick play and the leaderboards. Update polls the daily state each frame
 * so the daily view can reset once the next daily becomes available, and LateUpdate turns the
 * Cancel button into Back. OpenWindow and CloseWindow go through OpenPanel and ClosePanel, and
 * CloseWindow restores the UI selection that was saved when the window opened. The debug tabs are
 * built once in Init, kept in arenaDebugTabs, and enabled only while the panel is open.
 * StartCombat fades the screen out and then loads the fight scene.
 */
using DG.Tweening;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Model.Metagame.Arena;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map.Screens;
using Elrizo.Legends.View.Metagame.Screens.ProgressionHelp;
using Elrizo.Legends.View.Screens.Transition;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Elrizo.Legends.View.Metagame.Screens.Arena
{
	public class UIArena : MonoBehaviour, IUIWindow
	{
		public GameObject content;
		public UIArenaQuickPlay quickPlay;

		/// <summary>
		/// Backing value for IsInteractable; its setter also writes it to the CanvasGroup.
		/// </summary>
		private bool _isInteractable;
		private CanvasGroup rootCanvasGroup;

		/// <summary>
		/// The selection from before the window opened, saved by OpenWindow and reselected by
		/// CloseWindow.
		/// </summary>
		private GameObject currentSelectedGameObject;

		public TextMeshProUGUI debugCombatName;
		public UIArenaSlots slots;
		public UIArenaLeaderboards leaderboardsUI;
		public Button quickPlayBackButton;
		public Button dailyBackButton;
		public Animator slotAnimator;

		public GameObject	firstSelected;

		/// <summary>
		/// Non-null only while a help popup is open; LateUpdate ignores Cancel during that time.
		/// </summary>
		private UIProgressionHelpPopup helpPopup;

		public void RandomFight()
		{
			// A null seed followed by SetupArena(false) prepares an unseeded arena before the
			// fight scene loads.
			MetagameManager.instance.ArenaManager.SetSeed(null);
			MetagameManager.instance.ArenaManager.SetupArena(false);
			StartCombat();
		}

		void Awake()
		{
			rootCanvasGroup = GetComponent<CanvasGroup>();
			// The screen starts hidden until OpenWindow runs.
			Util.CanvasGroupActive(rootCanvasGroup, false, false);

			// Tells UIManager how other windows should be set around this one: three named windows
			// get (false, false) when the arena shows, and the main menu gets (true, true) when it
			// hides.
			UIManager.WindowsVisibilityMatrix windowVisibility = new UIManager.WindowsVisibilityMatrix();
			windowVisibility.onShowWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>
			{
				new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("metagame_select_party", new UIManager.WindowsVisibilityMatrixDef(false, false)),
				new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("metagame_main_menu", new UIManager.WindowsVisibilityMatrixDef(false, false)),
				new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("metagame_hero_room", new UIManager.WindowsVisibilityMatrixDef(false, false))
			};
			windowVisibility.onHideWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>
			{
				new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("metagame_main_menu", new UIManager.WindowsVisibilityMatrixDef(true, true))
			};
			MonoSingleton<UIManager>.Instance.RegisterWindow("metagame_arena", this, false, true, windowVisibility);
		}

		void Start()
		{
			// Init is scheduled through Invoke with zero delay rather than called directly from
			// Start.
			Invoke("Init", 0);
		}

		public void Init()
		{
			AddDebugPanel();

			rootCanvasGroup.interactable = !rootCanvasGroup.interactable;
			rootCanvasGroup.interactable = !rootCanvasGroup.interactable;
		}

		void Update()
		{
			// The per-frame refreshes run only while the window counts as open, meaning content is
			// active and the root alpha is exactly 1.
			if (IsWindowOpen())
			{
				quickPlay.RefreshDailyInfo();
				slots.Refresh();

				// Once the next daily timer reaches 0 while the daily is playable, a daily view
				// that is showing falls back to the slots view. If the slots view is already up,
				// the leaderboard info is refreshed instead, and this happens on every frame the
				// condition holds.
				if (MetagameManager.instance.ArenaManager.DailyPlayableStatus == DailyPlayableStatus.PLAYABLE && MetagameManager.instance.ArenaManager.TimeToNextDailyRaw() == 0)
				{
					if (!slots.IsUIActive)
					{
						if (quickPlay.isDaily)
						{
							Back(true);
						}
					}
					else
					{
						MetagameManager.instance.ArenaManager.RefreshLeaderboardInfo();
						slots.Refresh();
					}
				}
			}
		}

		void LateUpdate()
		{
			if (IsWindowOpen())
			{
				// Back runs in LateUpdate and only when no quick play popup or help popup is open,
				// so Cancel closes the popup first instead of the screen.
				if (Input.GetButtonDown("Cancel") && !quickPlay.IsShowingAPopup && helpPopup == null)
				{
					Back();
				}
			}
		}

		private void OpenPanel()
		{
			// The leaderboard info is refreshed before the slots are drawn so they show current
			// data. The panel always opens on the slots view, with quick play and the leaderboards
			// hidden.
			MetagameManager.instance.ArenaManager.RefreshLeaderboardInfo();
			slots.Refresh();

			MonoSingleton<AudioController>.Instance.SetDetailPanel(true);

			Util.CanvasGroupActive(rootCanvasGroup, true);
			Util.CanvasGroupActive(quickPlay.canvasGroup, false);
			Util.CanvasGroupActive(leaderboardsUI.canvasGroup, false);
			slots.Show();
			// Map camera interaction is turned off while the arena is up and turned back on in
			// ClosePanel.
			CameraAtlasController cameraAtlasController = Object.FindObjectOfType<CameraAtlasController>();
			if (cameraAtlasController != null)
			{
				cameraAtlasController.DisableInteraction();
			}
			EnableDebugPanel();
			slotAnimator.Play("Opening", -1, 0);
			
		}

		private void ClosePanel()
		{
			// A fully transparent root counts as already closed. A second close therefore skips
			// ClearArena, the audio change and re-enabling the camera.
			if (rootCanvasGroup.alpha == 0)
			{
				return;
			}
			MonoSingleton<AudioController>.Instance.SetDetailPanel(false);

			MetagameManager.instance.ArenaManager.ClearArena();

			Util.CanvasGroupActive(rootCanvasGroup, false);

			CameraAtlasController cameraAtlasController = Object.FindObjectOfType<CameraAtlasController>();
			if (cameraAtlasController != null)
			{
				cameraAtlasController.EnableInteraction();
			}
			RemoveDebugPanel();
		}

		public void OpenWindow(bool justOpenThisWindow = false)
		{
			// Passing true skips the UIManager notification, so the visibility matrix from Awake
			// is not applied.
			if (!justOpenThisWindow)
			{
				MonoSingleton<UIManager>.Instance.OnShowWindow(this);
			}
			currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
			OpenPanel();
			// A controller focus target is picked only when the slots view is not active.
			if (!slots.IsUIActive)
			{
				StartCoroutine(DelaySelect(quickPlay.startGameButton.gameObject));
			}
		}

		public void CloseWindow(bool justCloseThisWindow = false)
		{
			if (!justCloseThisWindow)
			{
				MonoSingleton<UIManager>.Instance.OnHideWindow(this);
			}
			ClosePanel();
			// The earlier selection is restored only when AppleTVFocusModeUtils allows it.
			if (AppleTVFocusModeUtils.ShouldRestoreSelection(currentSelectedGameObject))
			{
				StartCoroutine(DelaySelect(currentSelectedGameObject));
			}
		}

		/// <summary>
		/// Waits until the end of the frame before selecting, after the panels have been switched.
		/// </summary>
		IEnumerator DelaySelect(GameObject select)
		{
			yield return new WaitForEndOfFrame();
			EventSystem.current.SetSelectedGameObject(select);
		}

		public bool IsWindowOpen()
		{
			return content.gameObject.activeSelf && rootCanvasGroup.alpha == 1;
		}

		public bool IsInteractable
		{
			get
			{
				return _isInteractable;
			}

			set
			{
				// Fetches the CanvasGroup again instead of using rootCanvasGroup, and sets raycast
				// blocking and interactability together.
				CanvasGroup cg = GetComponent<CanvasGroup>();

				cg.blocksRaycasts = value;
				cg.interactable = value;

				_isInteractable = value;
			}
		}

		public GameObject FirstSelected
		{
			get
			{
				return firstSelected;
			}
			set
			{
				firstSelected = value;
			}
		}


		public void ShowHelp()
		{
			GameObject go = Object.Instantiate(DataHelper.LoadProgressionHelpPopup());
			helpPopup = go.GetComponentInChildren<UIProgressionHelpPopup>();
			// The close callback clears helpPopup so that Cancel works again in LateUpdate.
			helpPopup.Show(() => { helpPopup = null; });
		}

		/// <summary>
		/// Static debug switches flipped by the debug tab; quick play is redrawn after each change.
		/// </summary>
		public static bool SHOW_SKILLS = false;
		public static bool SHOW_LVL_BADGE = true;

		/// <summary>
		/// Tabs created by AddDebugPanel and then enabled and disabled as a group.
		/// </summary>
		List<DebugPanelTab> arenaDebugTabs = new List<DebugPanelTab>();
		public void AddDebugPanel()
		{
			// When no debug panel exists, no tabs are built and arenaDebugTabs stays empty.
			var debug = DebugPanelController.GetDebugPanel();
			if (debug.IsNull())
			{
				return;
			}
			var arena = debug.AddTab("ARENA");
			{
				arena.AddToggableCustomView("Seed", () =>
				{
					var container = DebugPanelHelper.Container();

					DebugPanelDataItemString stringContainer = DebugPanelHelper.String();
					container.AddItem(stringContainer);
					stringContainer.text.characterValidation = InputField.CharacterValidation.Integer;
					// Tests the text as it would be after the insert. For example, "12" plus 'a'
					// gives "12a", which fails to parse and returns '\0', so Unity's InputField
					// drops the character. A digit that would overflow int, such as one added
					// after "2147483647", is dropped the same way.
					stringContainer.text.onValidateInput = delegate (string text, int index, char addedChar)
					{
						text = text.Insert(index, addedChar.ToString());
						Debug.Log(string.Format("Validate: {0} - {1} - {2}", text, index, addedChar));
						int seed;
						if (!int.TryParse(text, out seed))
						{
							return '\0';
						}
						return addedChar;
					};

					DebugPanelDataItemButton buttonItem = DebugPanelHelper.Button();
					buttonItem.title.text = "";
					buttonItem.buttonText.text = "Randomize";
					container.AddItem(buttonItem);
					buttonItem.button.onClick.AddListener(() =>
					{
						// Unity's integer Random.Range excludes the maximum, so the seed falls in
						// 0 to int.MaxValue - 1. The seed is also written back into the text
						// field.
						var seedRnd = UnityEngine.Random.Range(0, int.MaxValue);
						stringContainer.text.text = seedRnd.ToString();
						quickPlay.LoadData(seedRnd);
					});

					DebugPanelDataItemButton buttonData = DebugPanelHelper.Button();
					buttonData.title.text = "";
					buttonData.buttonText.text = "Update";
					container.AddItem(buttonData);
					buttonData.button.onClick.AddListener(() =>
					{
						var seed = int.Parse(stringContainer.text.text);
						quickPlay.LoadData(seed);
					});
					return container.gameObject;
				});

				arena.genericPanel.AddButton("Show\nSkills", (DebugPanelButton button) =>
				{
					UIArena.SHOW_SKILLS = !UIArena.SHOW_SKILLS;
					quickPlay.RefreshView(withAnim: false);
				});

				arena.genericPanel.AddButton("Show\nLvl", (DebugPanelButton button) =>
				{
					UIArena.SHOW_LVL_BADGE = !UIArena.SHOW_LVL_BADGE;
					quickPlay.RefreshView(withAnim: false);
				});

				// Adds one custom view per arena category, each with a dropdown of that category's
				// combat candidates.
				foreach (var category in ArenaDefinitionHelper.Categories)
				{
					arena.AddToggableCustomView("Custom\n" + category, () =>
					{
						var container = DebugPanelHelper.Container();

						var combats = ArenaDefinitionHelper.LoadCombatCandidates(category);
						var unitDropdown = DebugPanelHelper.Dropdown();
						container.AddItem(unitDropdown);
						unitDropdown.dropdown.options = combats;
						unitDropdown.dropdown.SelectItem(0);
						unitDropdown.title.text = "Combats";

						DebugPanelDataItemButton buttonData = DebugPanelHelper.Button();
						buttonData.title.text = "";
						buttonData.buttonText.text = "CUSTOM";
						container.AddItem(buttonData);
						buttonData.button.onClick.AddListener(() =>
						{
							// The dropdown's value indexes the combats list that filled its
							// options, so the chosen combat is the one loaded.
							var def = ArenaDefinitionHelper.LoadData(combats[unitDropdown.dropdown.value]);
							MetagameManager.instance.ArenaManager.SetupArena(def);
							quickPlay.RefreshView(withAnim: false);
						});

						DebugPanelDataItemButton buttonRandom = DebugPanelHelper.Button();
						buttonRandom.title.text = "";
						buttonRandom.buttonText.text = "RANDOM";
						container.AddItem(buttonRandom);
						buttonRandom.button.onClick.AddListener(() =>
						{
							var combat = combats.Random();
							var def = ArenaDefinitionHelper.LoadData(combat);
							MetagameManager.instance.ArenaManager.SetupArena(def);
							quickPlay.RefreshView(withAnim: false);
						});
						return container.gameObject;
					});
				}

				arena.genericPanel.AddButton("Leaderboard\nInfo", (DebugPanelButton button) =>
				{
					// Reads the daily and weekly leaderboard info and logs it as formatted JSON.
					var _achievements = PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS) as IServiceAchievements;
					if (_achievements != null)
					{
						_achievements.LoadLeaderboardInfo(new List<string> { _achievements.GetLeaderboardDailyId(), _achievements.GetLeaderboardWeeklyId() }, (request, info) =>
						{
							Debug.Log(JsonUtility.ToJson(info, prettyPrint: true));
						});
					}
				});

				arena.genericPanel.AddButton("Leaderboard\nSubmit\nScore", (DebugPanelButton button) =>
				{
					var achievements = PlatformManager.Instance.GetService<IServiceAchievements>();
					if (achievements != null)
					{
						// The integer Random.Range gives a random score from 0 to 999, and the
						// same score is submitted to both the daily and the weekly leaderboard.
						var seed = UnityEngine.Random.Range(0, 1000);
						achievements.SubmitScore(achievements.GetLeaderboardDailyId(), seed, 1);
						achievements.SubmitScore(achievements.GetLeaderboardWeeklyId(), seed, 1);
					}
				});

				arena.genericPanel.AddButton("Force\nPlay", (DebugPanelButton button) =>
				{
					StartCombat();
				});

				arena.genericPanel.AddButton("Fake\nPlay\nDaily", (DebugPanelButton button) =>
				{
					// Marks the daily combat as finished without playing it, then clears the arena
					// and closes the window.
					MetagameManager.instance.ArenaManager.FinishedStartedCombat();
					MetagameManager.instance.ArenaManager.ClearArena();
					CloseWindow();
				});

				arena.genericPanel.AddButton("Clear\nPlay\nDaily", (DebugPanelButton button) =>
				{
					MetagameManager.instance.ArenaManager.ClearPlayedDaily();
					CloseWindow();
				});

				arena.genericPanel.AddButton($"REMOTE\nCONFIG\n{ArenaManager.USE_REMOTE_DAILY_CONFIG}", (DebugPanelButton button) =>
				{
					ArenaManager.USE_REMOTE_DAILY_CONFIG = !ArenaManager.USE_REMOTE_DAILY_CONFIG;
					// The button label is rebuilt so that it shows the new value of the flag.
					button.Text.text = $"REMOTE\nCONFIG\n{ArenaManager.USE_REMOTE_DAILY_CONFIG}";
				});

				arena.AddToggableCustomView("Fake\nStatus", () =>
				{
					var container = DebugPanelHelper.Container();

					// The extra "CLEAR!!" entry is not a DailyPlayableStatus name, so TryParse
					// fails on it. Status then stays null and is passed on as null.
					var possibleStatus = Enum.GetNames(typeof(DailyPlayableStatus)).Append("CLEAR!!").ToList();
					var dropdown = DebugPanelHelper.Dropdown();
					container.AddItem(dropdown);
					dropdown.dropdown.options = possibleStatus;
					dropdown.dropdown.SelectItem(0);
					dropdown.title.text = "Status";

					DebugPanelDataItemButton buttonData = DebugPanelHelper.Button();
					buttonData.title.text = "";
					buttonData.buttonText.text = "SET";
					container.AddItem(buttonData);
					buttonData.button.onClick.AddListener(() =>
					{
						var strStatus = possibleStatus[dropdown.dropdown.value];
						DailyPlayableStatus? status = null;
						if (Enum.TryParse<DailyPlayableStatus>(strStatus, out var result))
						{
							status = result;
						}
						MetagameManager.instance.ArenaManager.SetFakeDailyPlayableStatus(status);
					});

					return container.gameObject;
				});

				//daily
				{
					var debugDailyInfoContainer = DebugPanelHelper.Container();
					debugDailyInfoContainer.name = "DailyConfig";
					var debugDailyInfoContainerInfo = DebugPanelHelper.Label();
					// The label's title is removed so that only the text remains.
					UnityEngine.Object.Destroy(debugDailyInfoContainerInfo.title.gameObject);
					debugDailyInfoContainerInfo.layoutElement.preferredWidth = 240;
					debugDailyInfoContainerInfo.text.color = Color.white;
					debugDailyInfoContainer.AddItem(debugDailyInfoContainerInfo);

					var daily_format = "Daily:{0}";

					// updateAction builds the label text. It is called once right after the view
					// is registered so the label is filled from the start.
					debugDailyInfoContainer.updateAction = (DebugPanelItemContainer container) =>
					{
						debugDailyInfoContainerInfo.text.text = string.Format(daily_format, MetagameManager.instance.ArenaManager.DailyPlayableStatus.ToString());
					};
					arena.AddCustomView("DailyConfig", debugDailyInfoContainer.gameObject);
					debugDailyInfoContainer.updateAction(debugDailyInfoContainer);
				}

				{
					var debugDailyInfoContainer = DebugPanelHelper.Container();
					debugDailyInfoContainer.name = "DailyConfigData";
					var debugDailyInfoContainerInfo = DebugPanelHelper.Label();
					UnityEngine.Object.Destroy(debugDailyInfoContainerInfo.title.gameObject);
					debugDailyInfoContainerInfo.layoutElement.preferredWidth = 100;
					debugDailyInfoContainerInfo.layoutElement.minHeight = 40;
					debugDailyInfoContainerInfo.text.color = Color.white;
					debugDailyInfoContainerInfo.text.rectTransform.sizeDelta = debugDailyInfoContainerInfo.text.rectTransform.sizeDelta.WithY(35);
					debugDailyInfoContainer.AddItem(debugDailyInfoContainerInfo);

					debugDailyInfoContainer.updateAction = (DebugPanelItemContainer container) =>
					{
						var info = MetagameManager.instance.ArenaManager.DailyConfigInfo;
						// Shows "Waiting" until DailyConfigInfo exists, and the min and max
						// versions after that.
						debugDailyInfoContainerInfo.text.text = info == null ? "Waiting" : $"Min:{info.minVersion}\nMax:{info.maxVersion}";
					};
					arena.AddCustomView("DailyConfigData", debugDailyInfoContainer.gameObject);
					debugDailyInfoContainer.updateAction(debugDailyInfoContainer);
				}


				arena.genericPanel.AddButton("Fake\nClose", (DebugPanelButton button) =>
				{
					// Sets the leaderboard's next start to ten seconds from now.
					MetagameManager.instance.ArenaManager.LeaderboardInfo.nextStartDate = (int)Util.UnixEpochNowSeconds() + 10;
				});

			}

			arenaDebugTabs.Add(arena);

			//DIVERSIFIERS
			var arenaDiv = debug.AddTab("ARENADIV");
			{
				// Buttons are added in reverse order of the configured diversifiers.
				foreach (var diversifier in MetagameManager.instance.ArenaManager.ArenaDiversifiersConfig.diversifiers.AsEnumerable().Reverse())
				{
					arenaDiv.genericPanel.AddButton(ButtonTitle(diversifier), (DebugPanelButton button) =>
					{
						// Each button adds its diversifier id if missing or removes it if present,
						// then writes the list back through the ActiveDiversifiers property.
						var list = MetagameManager.instance.ArenaManager.ActiveDiversifiers;
						if (list.Contains(diversifier.id))
						{
							list.Remove(diversifier.id);
						}
						else
						{
							list.Add(diversifier.id);
						}
						MetagameManager.instance.ArenaManager.ActiveDiversifiers = list;
						
						quickPlay.RefreshView(withAnim: false);
					});
				}
				// The id is split on underscores and passed to ToStringArray with a newline
				// separator, giving a label with one part per line; a null result becomes an empty
				// string.
				string ButtonTitle(ArenaDiversifier arenaDiversifier) => arenaDiversifier.id.Split('_').ToStringArray("\n") ?? "";
			}

			arenaDebugTabs.Add(arenaDiv);
			// Reversing puts ARENADIV before ARENA, so the enable and disable loops handle them in
			// that order. The call to RemoveDebugPanel keeps the tabs hidden until OpenPanel
			// enables them.
			arenaDebugTabs.Reverse();
			RemoveDebugPanel();
		}

		public void EnableDebugPanel()
		{
			foreach (var arena in arenaDebugTabs)
			{
				DebugPanelController.GetDebugPanel().EnableTab(arena);
			}
		}

		public void RemoveDebugPanel()
		{
			foreach (var arena in arenaDebugTabs)
			{
				DebugPanelController.GetDebugPanel().DisableTab(arena);
			}
		}

		public void LoadDaily()
		{
			quickPlay.SetUIToDaily(true);
			MetagameManager.instance.ArenaManager.SetupArenaDaily();
			quickPlay.RefreshView();
			// Falls back to the quick play back button when quick play offers no default
			// selection, so controller focus is always placed.
			var select = quickPlay.GetDefaultSelected();
			if (select == null)
			{
				select = quickPlayBackButton.gameObject;
			}
			StartCoroutine(DelaySelect(select));
		}

		public void LoadQPA()
		{
			quickPlay.SetUIToDaily(false);
			quickPlay.LoadData();
			StartCoroutine(DelaySelect(quickPlay.startGameButton.gameObject));
		}

		public void Back(bool goToSlots = false)
		{
			// Back moves through the views. From quick play it returns to slots, and from the
			// leaderboards it goes to the daily quick play view, or to slots when goToSlots is
			// set. From the slots view it closes the window.
			if (!slots.IsUIActive)
			{
				if (!leaderboardsUI.IsUIActive)
				{ 
					MetagameManager.instance.ArenaManager.RefreshLeaderboardInfo();
					slots.Show();
					slots.Refresh();
					Util.CanvasGroupActive(quickPlay.canvasGroup, false);
				}
				else
				{
					if (goToSlots)
					{
						Util.CanvasGroupActive(leaderboardsUI.canvasGroup, false);
						Util.CanvasGroupActive(quickPlay.canvasGroup, false);
						MetagameManager.instance.ArenaManager.RefreshLeaderboardInfo();
						slots.Show();
						slots.Refresh();
					}
					else
					{
						Util.CanvasGroupActive(leaderboardsUI.canvasGroup, false);
						Util.CanvasGroupActive(quickPlay.canvasGroup, true);
						quickPlay.SetUIToDaily(true);
					}
				}
			}
			else
			{
				CloseWindow();
			}
		}

		public void StartCombat()
		{
			// Hides session visuals first, then waits for the fade-out to finish before loading
			// the fight scene.
			Object.FindObjectOfType<FullMetagameSessionData>().HideStuffForTransition();
			MonoSingleton<FadeScreen>.Instance.ShowFadeOut(true, true).OnComplete(() =>
			{
				TransitionSceneComponent.TransitionToNextScene("scenes", SceneDB.GetScene("fight"));
			});
		}
	}
}
