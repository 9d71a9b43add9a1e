/*
 * Shows a popup of reward tiles for a list of results and applies those results when it closes.
 * SetUp places one tile per result into rows, cloning row holders as needed and animating the
 * tiles in turn. Closing executes every result, lets each tile play its feedback and refreshes the
 * inventory. It then hides the content and invokes the completion callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Elrizo.Legends.Model.Metagame.Results;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Map.Screens.Inventory;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Map.Screens.Rewards {

	public class UIRewardsPanel
		: MonoBehaviour, IUIWindow {

		[SerializeField]
		Transform content;
		[SerializeField]
		TextMeshProUGUI title;
		[SerializeField]
		RewardViewComponent rewardViewPrefab;
		[SerializeField]
		RectTransform holder;

		/// <summary>
		/// Row containers cloned from the holder template; the list only grows, and surplus rows
		/// are hidden.
		/// </summary>
		List<RectTransform> holders = new List<RectTransform>();
		readonly List<RewardViewComponent> rewardviews = new List<RewardViewComponent>();
		/// <summary>
		/// Results from the last SetUp; they take effect only when the panel closes.
		/// </summary>
		List<Result> results;
		public Action onCompleteAction;

		public int columns;

		bool _isInteractable;

		public GameObject firstSelected;

		void Awake() {
			UIManager.WindowsVisibilityMatrix visibilityMatrix = new UIManager.WindowsVisibilityMatrix {
				onShowWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>() {
					new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_inventory", new UIManager.WindowsVisibilityMatrixDef(true, false)),
					new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_heroes_bar", new UIManager.WindowsVisibilityMatrixDef(true, false)),
				},
				onHideWindow = new List<KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>>() {
					new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_heroes_bar", new UIManager.WindowsVisibilityMatrixDef(true, true)),
					new KeyValuePair<string, UIManager.WindowsVisibilityMatrixDef>("map_inventory", new UIManager.WindowsVisibilityMatrixDef(true, true)),
				}
			};

			// Registers under this name so showing and hiding apply the inventory and hero bar
			// entries above.
			UIManager.Instance.RegisterWindow( "map_reward_screen", this, visibilityMatrix: visibilityMatrix );
		}

		public void SetUp( string titleKey, List<Result> results, Action onCompleteAction ) {

			this.onCompleteAction = onCompleteAction;
			this.results = results;
			title.SetLocalizableText( titleKey );
			var resultsDescription = results.Select( result => result.Description ).ToList();

			EnsureHoldersFor( results.Count );

			// Destroy is deferred to the end of the frame, so old tiles linger briefly; clearing
			// rewardviews keeps them out of RewardGiven.
			holders.SelectMany( rectTransform => rectTransform.GetChildren() ).ToList().ForEach( rectTransform => {
				Destroy( rectTransform.gameObject );
			} );

			rewardviews.Clear();

			for( int i = 0; i < resultsDescription.Count; i++ ) {
				var rewardDescription = resultsDescription[ i ];
				// Row index: with 3 columns, result 4 goes to row 1.
				int h = i / columns;
				var rewardView = Instantiate( rewardViewPrefab, holders[ h ] );
				rewardView.SetReward( rewardDescription );
				rewardView.gameObject.SetActive( true );
				// Starts at 70% of the prefab's scale and springs to full size; each tile waits
				// 0.135 s longer than the previous one, e.g. the third after 0.405 s.
				rewardView.gameObject.transform.localScale *= 0.7f; // Set entering scale a little bit smoller
				rewardView.gameObject.transform.DOScale( Vector3.one, 1f )
					.SetEase( Ease.OutElastic )
					.SetDelay( 0.135f * (i + 1) )
					.OnStart( () => {
						MasterAudio.PlaySound( "krl_sfx_mapGeneric_rewardIcon" );
					} );
				rewardviews.Add( rewardView );
			}
		}

		public void EnsureHoldersFor( int cant ) {
			// Rows needed, rounded up: 7 results in 3 columns need 3 rows.
			int count = Mathf.CeilToInt( ( float )cant / ( float )columns );
			int started = holders.Count;

			// Loops over the larger of needed and existing rows, so new rows are cloned and extra
			// ones switched off; 4 existing rows with 2 needed leaves rows 2 and 3 hidden.
			for( int i = 0; i < Math.Max( count, started ); i++ ) {

				if( i >= started ) {
					RectTransform newholder = Instantiate( holder, holder.parent );
					holders.Add( newholder );
				}

				holders[ i ].gameObject.SetActive( i < count );
			}
		}

		/// <summary>
		/// Results execute before the tile effects and the inventory refresh, so the refresh
		/// reflects them.
		/// </summary>
		void ResultsGiven() {
			foreach( var result in results ) {
				result.Execute();
			}
			foreach( var rewardView in rewardviews ) {
				rewardView.RewardGiven();
			}
			UIInventoryPanel.Instance.Refresh( new UIInventoryRefreshRequest() );
		}


		public void CloseButtonClick() {
			ResultsGiven();
			CloseWindow();
		}


		void ShowPanel() {
			this.content.gameObject.SetActive( true );
			this.content.transform.localScale *= 0.8f; // Set entering scale a little bit smoller
			this.content.transform
					.DOScale( Vector3.one, 0.2f )
					.SetEase( Ease.OutBounce )
					.SetDelay( 0.035f );
		}

		void HidePanel() {
			this.content.gameObject.SetActive( false );

			if( onCompleteAction != null ) {
				onCompleteAction();
			}

			// Afterwards the last hero bar portrait found, if any, is asked to show its map
			// tutorial.
			MapHeroBarPortraitComponent[] array = FindObjectsOfType<MapHeroBarPortraitComponent>();
			if( array.Length != 0 ) {
				array.Last().ShowMapTutorial();
			}
		}

		/// <summary>
		/// Passing true skips the UI manager, so the visibility matrix is not applied.
		/// </summary>
		public void OpenWindow( bool justOpenThisWindow = false ) {
			if( !justOpenThisWindow ) {
				UIManager.Instance.OnShowWindow( this );
			}
			ShowPanel();
		}

		public void CloseWindow( bool justCloseThisWindow = false ) {
			if( !justCloseThisWindow ) {
				UIManager.Instance.OnHideWindow( this );
			}
			HidePanel();
		}
		public bool IsWindowOpen() {
			return content.gameObject.activeSelf;
		}

		public bool IsInteractable {
			get {
				return this._isInteractable;
			}
			set {
				// Toggling the GraphicRaycaster allows or blocks clicks on this panel; the flag is
				// stored even without a raycaster.
				GraphicRaycaster component = this.GetComponent<GraphicRaycaster>();
				if( component != null ) {
					component.enabled = value;
				}
				this._isInteractable = value;
			}
		}
		public GameObject FirstSelected {
			get {
				return this.firstSelected;
			}
			set {
				this.firstSelected = value;
			}
		}
	}
}
