/*
 * Drives the main menu window: Awake hides the canvas, makes sure a fade screen exists, zooms the
 * background layers into place and registers the window with UIManager. Start fades in, starts the
 * music and opens the panel 0.3 seconds later; opening installs debug-panel buttons and asks the
 * achievements service to sign in. Update then polls that service every frame to show or hide the
 * Game Center button and to switch controller input off while the native achievements view is up.
 * The gameCenterAllowed flag is shared state: OpenPanel sets it when the service exists,
 * DisallowGameCenter clears it, and the credits callback restores it.
 */
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.AssetBundles;
using Elrizo.ExoSkeleton;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Services.Persistence;
using Elrizo.Legends.Services.Platform;
using Elrizo.Legends.View.Map.Screens;
using Elrizo.Legends.View.TV;
using Elrizo.Localization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Elrizo.Legends
{
	public class UIMainScreen : MonoBehaviour, IUIWindow
	{
		public FadeScreen fadeScreenPrefab;
		public ExoSkeletonAnimator logPanel;
		public GameObject content;
		public GameObject continueButton;
		public List<GameObject> layers;
		
		private Animator animator;
		private CanvasGroup canvasGroup;
		public Button credits;
		
		private UISlotsScreen uiSlots;

		public GameObject gameCenter;
		/// <summary>
		/// Gate for the Game Center button; Update shows the button only while this is true and
		/// hides it as soon as it turns false.
		/// </summary>
		private bool gameCenterAllowed;

		private GameControllerBaseInput gameControllerInput;

		public GameObject firstSelected;
		public GameObject FirstSelected
		{
			set
			{
				firstSelected = value;
			}
			get
			{
				return firstSelected;
			}
		}
		
		private UIOptions options;
		/// <summary>
		/// True while the credits screen runs; LateUpdate checks it so Cancel does not open options
		/// during the credits.
		/// </summary>
		private bool showingCredits;
		
		private int cheatCounter = 0;

		private void Awake()
		{
			options = FindObjectOfType<UIOptions>();

			canvasGroup = GetComponent<CanvasGroup>();
			// Starts invisible; OpenPanel fades it up to 1 once the opening delay has passed.
			canvasGroup.alpha = 0;

			if (FadeScreen.Instance == null) 
			{
				Instantiate(fadeScreenPrefab);
			}

			// Each later layer starts 0.03 smaller and tweens to scale 1 in (0.6 + start) / 3
			// seconds: layer 0 starts at 1.6 and takes about 0.73 s, layer 1 starts at 1.57 and
			// takes about 0.72 s, so the first layers zoom in from further out and slightly
			// slower.
			float delta = 1.6f;
			for(int i = 0; i < layers.Count; i++)
			{
				GameObject layer = layers[i];
				layer.transform.localScale = new Vector3(delta, delta, 1f);
				layer.transform.DOScale(Vector3.one, (0.6f + delta)/3f).SetEase(Ease.OutCubic);
				delta -= 0.03f;
			}

			// Registers under "metagame_main_menu" with an entry for "metagame_options" built from
			// false, which UIManager consults when windows are shown; the menu is visible at start
			// and does not block world input.
			UIManager.WindowsVisibilityMatrix matrix = new();
			matrix.onShowWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>()
			{
				new ("metagame_options", new UIManager.WindowsVisibilityMatrixDef(false))
			};
			UIManager.Instance.RegisterWindow("metagame_main_menu", this, isVisibleOnStart: true, mustBlockWorldInput: false, matrix, executionOrder: 0);
		}

		void Start()
		{
			gameControllerInput = FindObjectOfType<GameControllerBaseInput>(true);
			gameCenter.SetActive(false);
			uiSlots = GameObject.FindObjectOfType<UISlotsScreen>();

			this.animator = GetComponent<Animator>();
			FadeScreen.Instance.ShowFadeIn();
			
			// Invoke by name does not call these immediately: Init runs after Start returns, and
			// the panel opens 0.3 s in, after the fade-in has begun.
			this.Invoke("OpenPanelWithDelay", 0.3f);
			this.Invoke("Init", 0f);
			// Enables raycasts and interaction right away, before the panel has opened.
			IsInteractable = true;
		}

		void Update()
		{
			var achSvc = (IServiceAchievements)PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);
			// The button appears only when it is inactive, the service is ready, supports Game
			// Center and showing is allowed; it is hidden when active and either the service is
			// not ready or showing is disallowed.
			if (gameCenter != null && achSvc != null) 
			{
				if (!gameCenter.activeSelf && achSvc.IsReady() && achSvc.SupportsGameCenter() && gameCenterAllowed)
					ShowGameCenter();
				else if (gameCenter.activeSelf && (!achSvc.IsReady() || !gameCenterAllowed))
					HideGameCenter();
			}

			if (achSvc != null && gameControllerInput != null)
			{
				// On these platforms controller input is turned off and the selection cleared
				// while the native achievements view is open, then turned back on when it closes;
				// the activeSelf checks make each switch fire once per change rather than every
				// frame.
				if (Application.platform == RuntimePlatform.WindowsEditor ||
				    Application.platform == RuntimePlatform.IPhonePlayer ||
				    Application.platform == RuntimePlatform.OSXPlayer ||
				    Application.platform == RuntimePlatform.OSXEditor) 
				{
					if (achSvc.IsShowingAchievementsNative() && gameControllerInput.gameObject.activeSelf)
					{
						Debug.Log("GameCenter showing: Disabling gameControllerInput and deselecting buttons");
						gameControllerInput.gameObject.SetActive(false);

						EventSystem.current.SetSelectedGameObject(null);
					}
					else if (!achSvc.IsShowingAchievementsNative() && !gameControllerInput.gameObject.activeSelf)
					{
						Debug.Log("GameCenter hiding: Enabling gameControllerInput");
						gameControllerInput.gameObject.SetActive(true);
					}
				}
			}

			if (achSvc != null && Application.platform == RuntimePlatform.tvOS &&
				gameCenter != null && EventSystem.current.currentSelectedGameObject == gameCenter &&
				!achSvc.IsShowingAchievementsNative() && !achSvc.IsFocusedAccessPointNative())
			{
				// Handle focussing again when back from game center
				Debug.Log("GameCenter: focusing access point native");
				// Repeats each frame while the button stays selected and the access point is
				// unfocused, so it stops once focus is reported.
				achSvc.FocusAccessPointNative(true);
			}
		}

		void LateUpdate()
		{
			// Open options
			if (IsInteractable && !showingCredits && Input.GetButtonDown("Cancel") && !options.IsWindowOpen())
			{
				OnShowOptions();
			}
		}
		
		void Init()
		{
			MasterAudio.StartPlaylist("Music");
		}
		
		void OpenPanelWithDelay()
		{
			OpenPanel();
		}
		
		public void ShowSlots()
		{
			uiSlots.OpenWindow();
		}
		
		/// <summary>
		/// Sets showingCredits and disables Game Center before spawning the credits prefab; the
		/// completion callback restores both flags, after which Update may show the button again.
		/// </summary>
		public void ShowCredits()
		{
			showingCredits = true;
			
			DisallowGameCenter();
			var prefab = DataHelper.LoadCreditPrefab();
			var instantiated = Instantiate(prefab);
			var creditsController = instantiated.GetComponent<CreditsScreenController>();
			creditsController.SetOnCompletedCallback(() => 
			{
				gameCenterAllowed = true;
				showingCredits = false;
			});
		}

		public void ShowChangeLog()
		{}
		
		public void HideChangeLog()
		{}
		
		public void OnShowOptions()
		{
			// Turns off interaction with the menu while options is open; OpenPanel or the
			// IsInteractable setter turn it back on.
			canvasGroup.interactable = false;
			options.OpenWindow();
		}
		
		/// <summary>
		/// Runs from Start's delayed call and from OpenWindow; each call resets alpha to 0 and
		/// fades to 1 over 0.3 s after 0.1 s, restarts the Opening state from time 0 (layer -1
		/// takes the first state of that name), and calls AddCheats again.
		/// </summary>
		void OpenPanel()
		{
			canvasGroup.interactable = true;

			canvasGroup.alpha = 0;
			canvasGroup.DOFade(1, 0.3f).SetDelay(0.1f);

			content.SetActive(true);
			
			if (animator != null)
			{
				animator.Play("Opening", -1, 0f);
			}

			logPanel.Play(0);
			
			AddCheats();
			
			// This only sets the flag; the button itself appears from Update once the service
			// reports ready, and sign-in is requested only if it is not ready yet.
			if (PlatformManager.IsInstanceValid)
			{
				IServiceAchievements achievementsService =
					(IServiceAchievements) PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);
				if (achievementsService != null)
				{
					gameCenterAllowed = true;
					if (!achievementsService.IsReady())
					{
						achievementsService.DoSignin();
					}
				}
			}

			// Gives controller navigation a starting button.
			if (FirstSelected != null)
				EventSystem.current.SetSelectedGameObject(FirstSelected);
		}

		/// <summary>
		/// Adds debug buttons when a debug panel exists and returns without doing anything
		/// otherwise.
		/// </summary>
		private void AddCheats()
		{
			DebugPanelController debugPanel = DebugPanelController.GetDebugPanel();
			if (debugPanel == null)
			{
				return;
			}

			var defaultTab = debugPanel.defaultTab;

			// The label shows the current flag; each press flips it and rewrites the label, so
			// "SAVE DISABLED: False" becomes "SAVE DISABLED: True".
			defaultTab.genericPanel.AddButton(string.Format("SAVE DISABLED: {0}", SaveGameManager.disableFileAccess), (DebugPanelButton button) =>
			{
				SaveGameManager.disableFileAccess = !SaveGameManager.disableFileAccess;
				button.Text.text = string.Format("SAVE DISABLED: {0}", SaveGameManager.disableFileAccess);
			});

			defaultTab.genericPanel.AddButton("TEST\nFONT", (DebugPanelButton button) =>
			{
				AssetBundleManager.LoadScene("scenes", "FontRegenerationBug");
			});
			
			defaultTab.genericPanel.AddButton("TEST\nFONT2", (DebugPanelButton button) =>
			{
				AssetBundleManager.LoadScene("scenes", "FontRegenerationBug2");
			});
			
			
			
			
			var splashTab = debugPanel.AddTab("SPLASH");
			
			splashTab.genericPanel.AddButton("RESET SPLASH FIRST TIME FLAG", (DebugPanelButton button) =>
			{
				UserSettings.SplashScreenFirstWatch = true;
			});
			
			splashTab.genericPanel.AddButton("PLAY\nh264", (DebugPanelButton button) =>
			{
				SplashVideoController.UseH265 = false;
				AssetBundleManager.LoadScene("scenes", SceneDB.GetScene("splashScreen"));
			});
			
			splashTab.genericPanel.AddButton("PLAY\nh265", (DebugPanelButton button) =>
			{
				SplashVideoController.UseH265 = true;
				AssetBundleManager.LoadScene("scenes", SceneDB.GetScene("splashScreen"));
			});

			// Builds its view when toggled: a dropdown that holds only NONE until LOAD is pressed,
			// a LOAD button and a SPLASH button.
			splashTab.AddToggableCustomView("Custom\nSplash", () =>
			{
				var container = DebugPanelHelper.Container();

				var splashListDropdown = DebugPanelHelper.Dropdown();
				container.AddItem(splashListDropdown);
				splashListDropdown.title.text = "Video";
				splashListDropdown.dropdown.options = new List<string> { "NONE" };
				splashListDropdown.layoutElement.minWidth = 500;

				var videoClips = new List<UnityEngine.Video.VideoClip>();
				
				var loadButton = DebugPanelHelper.Button();
				loadButton.title.text = "LOAD";
				container.AddItem(loadButton);
				// H264 clips come before H265 ones in both the option list and videoClips, so a
				// dropdown index points at the matching clip: with H264 clips a and b and H265
				// clip c, index 2 selects c.
				loadButton.button.onClick.AddListener(() =>
				{
					var h264VideoClips = ResourcesWrapper.LoadAll<UnityEngine.Video.VideoClip>(System.IO.Path.Combine(@"Videos/AppleSplashVideos/", "H264"));
					var h265VideoClips = ResourcesWrapper.LoadAll<UnityEngine.Video.VideoClip>(System.IO.Path.Combine(@"Videos/AppleSplashVideos/", "H265"));

					var videoOptions = new List<string>();
					videoOptions.AddRange(h264VideoClips.Select(clip => "H264 - " + clip.name));
					videoOptions.AddRange(h265VideoClips.Select(clip => "H265 - " + clip.name));
					
					videoClips.AddRange(h264VideoClips);
					videoClips.AddRange(h265VideoClips);

					splashListDropdown.dropdown.options = videoOptions;
					splashListDropdown.dropdown.SelectItem(0);
				});

				var splashButton = DebugPanelHelper.Button();
				splashButton.title.text = "SPLASH";
				container.AddItem(splashButton);
				splashButton.button.onClick.AddListener(() =>
				{
					// Stores the chosen clip as the override and loads the splash scene to play
					// it.
					var videoIndex = splashListDropdown.dropdown.value;
					SplashVideoController.overrideVideoClip = videoClips[videoIndex]; 
					AssetBundleManager.LoadScene("scenes", SceneDB.GetScene("splashScreen"));
				});

				return container.gameObject;
			});
		}
		
		void ClosePanel()
		{
			// Returns early when content is already inactive in the hierarchy, so a second close
			// neither disallows Game Center again nor restarts the fade.
			if (!content.activeInHierarchy) return;

			DisallowGameCenter();

			content.SetActive(false);
			canvasGroup.DOFade(0, 0.2f);
		}

		/// <summary>
		/// Passing true opens only this panel without notifying UIManager; CloseWindow does the
		/// same on close.
		/// </summary>
		public void OpenWindow(bool justOpenThisWindow = false)
		{
			if (!justOpenThisWindow)
				UIManager.Instance.OnShowWindow(this);
			
			OpenPanel();
		}

		public void CloseWindow(bool justCloseThisWindow = false)
		{
			if (!justCloseThisWindow)
				UIManager.Instance.OnHideWindow(this);

			ClosePanel();
		}

		public bool IsWindowOpen()
		{
			// Reads activeSelf, which ignores parent objects, while ClosePanel tests
			// activeInHierarchy.
			return content.gameObject.activeSelf;
		}

		private bool _isInteractable = false;
		/// <summary>
		/// The setter writes blocksRaycasts and interactable together, so clicks and navigation are
		/// switched on or off as one.
		/// </summary>
		public bool IsInteractable
		{
			get
			{
				return _isInteractable;
			}
			set
			{
				var canvasGroup = GetComponent<CanvasGroup>();
				canvasGroup.blocksRaycasts = value;
				canvasGroup.interactable = value;
				_isInteractable = value;
			}
		}

		/// <summary>
		/// Local position of the button from before ShowGameCenter moved it aside; HideGameCenter
		/// puts it back here.
		/// </summary>
		private UnityEngine.Vector2 _gameCenterPos;
		public void ShowGameCenter()
		{
			gameCenter.SetActive(true);

			var achSvc = (IServiceAchievements)PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);
			// When the native access point is used, the button stays active so it can still take
			// selection, but its x moves to 3000 while y is kept.
			if (achSvc != null && achSvc.SupportsAccessPoint())
			{
				achSvc.ShowAccessPointNative(AccessPointLocation.BottomTrailing);

				_gameCenterPos = new UnityEngine.Vector2(
					gameCenter.transform.localPosition.x,
					gameCenter.transform.localPosition.y);

				gameCenter.transform.localPosition = new UnityEngine.Vector3(3000, gameCenter.transform.localPosition.y, 0);
			}
		}

		public void DisallowGameCenter()
		{
			gameCenterAllowed = false;
			HideGameCenter();
		}

		public void HideGameCenter()
		{
			gameCenter.SetActive(false);

			// Moves selection to FirstSelected if it was on the now inactive button, so controller
			// focus is not left on a hidden object.
			if (EventSystem.current.currentSelectedGameObject == gameCenter)
				EventSystem.current.SetSelectedGameObject(FirstSelected);

			var achSvc = (IServiceAchievements)PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);
			if (achSvc != null && achSvc.SupportsAccessPoint())
			{
				achSvc.HideAccessPointNative();

				// Written as a Vector2, so z becomes 0.
				gameCenter.transform.localPosition = new UnityEngine.Vector2(_gameCenterPos.x, _gameCenterPos.y);
			}
		}

		/// <summary>
		/// Opens the native achievements view and unfocuses the access point; on tvOS, Update
		/// refocuses it once the view closes while the button is still selected.
		/// </summary>
		public void OpenGameCenter()
		{
			if (PlatformManager.IsInstanceValid)
			{
				var achievementsService = (IServiceAchievements)PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);
				if (achievementsService != null)
				{
					achievementsService.ShowAchievementsNative();
					Debug.Log("GameCenter: defocusing access point native");
					achievementsService.FocusAccessPointNative(false);
				}
			}
		}
		
		/// <summary>
		/// Selecting the button focuses the native access point and deselecting it unfocuses it,
		/// only where the access point is supported.
		/// </summary>
		public void GameCenterSelected()
		{
			Debug.Log("Selecting GameCenter Access Point");

			if (PlatformManager.IsInstanceValid)
			{
				var achievementsService = (IServiceAchievements)PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);
				if (achievementsService != null && achievementsService.SupportsAccessPoint())
					achievementsService.FocusAccessPointNative(true);
			}
		}

		public void GameCenterDeselected()
		{
			Debug.Log("Deselecting GameCenter Access Point");

			if (PlatformManager.IsInstanceValid)
			{
				var achievementsService = (IServiceAchievements)PlatformManager.Instance.GetService(ServiceType.ACHIEVEMENTS);
				if (achievementsService != null && achievementsService.SupportsAccessPoint())
					achievementsService.FocusAccessPointNative(false);
			}
		}
	}
}
