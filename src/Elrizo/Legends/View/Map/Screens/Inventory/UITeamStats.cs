/*
 * A UI window whose only behavior is showing or hiding its content object. It registers with the
 * UI manager on awake under its own key, and opening or closing notifies the manager unless the
 * caller passes true to skip it. IsWindowOpen reads the content object's own active flag, not
 * whether its parents are active.
 */
using Elrizo.Legends.Utils;
using UnityEngine;

namespace Elrizo.Legends.View.Map.Screens.Inventory
{
	public class UITeamStats : MonoSingleton<UITeamStats>, IUIWindow
	{
		public Transform content;
		private bool _isInteractable;
		public GameObject firstSelected;
		
		private void Start()
		{
		}

		protected override void OnAwake()
		{
			MonoSingleton<UIManager>.Instance.RegisterWindow("map_team_stats", this, true, false);
		}
		
		public void Update()
		{
		}
		
		public void OpenWindow(bool justOpenThisWindow = false)
		{
			if (!justOpenThisWindow)
			{
				MonoSingleton<UIManager>.Instance.OnShowWindow(this);
			}
			
			OpenPanel();
		}
		
		private void OpenPanel()
		{
			content.gameObject.SetActive(true);
		}
		
		public void CloseWindow(bool justCloseThisWindow = false)
		{
			if (!justCloseThisWindow)
			{
				MonoSingleton<UIManager>.Instance.OnHideWindow(this);
			}
			
			ClosePanel();
		}

		private void ClosePanel()
		{
			content.gameObject.SetActive(false);
		}
		
		public bool IsWindowOpen()
		{
			return content.gameObject.activeSelf;
		}

		/// <summary>
		/// Interactability is only stored here; nothing in this class reads it.
		/// </summary>
		public bool IsInteractable
		{
			get => _isInteractable;
			set => _isInteractable = value;
		}
		
		public GameObject FirstSelected
		{
			get => firstSelected;
			set => firstSelected = value;
		}
	}
}
