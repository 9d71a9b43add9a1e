/*
 * Shows the map darkness level as a pair of bars, an eye sprite and a localized tooltip, and acts
 * as a UI window registered with the UI manager. Each frame, Update reads the darkness counter,
 * width and level from the map manager, stretches both bars to the fill ratio and picks the eye
 * sprite. It rebuilds the tooltip text only when the level changes. Opening and closing toggle the
 * content object, and tell the UI manager first unless the caller passes true.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Elrizo.Legends.Model.Metagame;
using Elrizo.Legends.Utils;
using Elrizo.Localization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Map.Screens.Darkness
{
	public class DarknessBar : MonoBehaviour, IUIWindow
	{
		public Transform content;
		public RectTransform barLeft;
		public RectTransform barRight;
		public List<Sprite> eyes;
		public TextMeshProUGUI darknessLevelText;
		public TooltipContentAndVisibilityController darknessTooltip;
		public float maxWidth;
		public Image eye;
		private bool _isInteractable;
		public GameObject firstSelected;

		/// <summary>
		/// Starts at -1 so the first Update always fills the tooltip; after that it holds the level
		/// whose text is shown.
		/// </summary>
		private int oldDarknessLevel = -1;
		
		private void Awake()
		{
			MonoSingleton<UIManager>.Instance.RegisterWindow("map_darkness_level", this, false, false);
		}

		private void Start()
		{
			CreateAndSetupTooltip();
		}

		public void Update()
		{
			// Set visuals
			int p = MetagameManager.instance.MapManager.DarknessCounter;
			int count = MetagameManager.instance.MapManager.DarknessLevelWidth;
			int darknessLevel = MetagameManager.instance.MapManager.DarknessLevel;
			// Float division by zero yields infinity or NaN rather than throwing, so the
			// zero-width case is overwritten with a full bar just below.
			float percentage = (float) p / (float) count;
			if (count == 0)
			{
				percentage = 1;
			}
			// Example: counter 3 of width 6 gives 0.5, so each bar is half of maxWidth. The eye
			// index is clamped to the last sprite, so level 9 with 4 sprites shows sprite 3.
			barLeft.sizeDelta = new Vector2(maxWidth * percentage, barLeft.sizeDelta.y);
			barRight.sizeDelta = new Vector2(maxWidth * percentage, barRight.sizeDelta.y);
			
			// Get the eye appropriate to the level we are now
			eye.sprite = eyes[Math.Min(eyes.Count - 1, darknessLevel)];

			// The tooltip can still be null before Start runs; the level is cached only once the
			// text is actually set, so it is retried on a later frame.
			if (darknessTooltip != null && oldDarknessLevel != darknessLevel)
			{
				oldDarknessLevel = darknessLevel;
				string key = LocalizationHelper.MapDarknessTitleKey(darknessLevel);
				string description = LocalizationHelper.MapDarknessDescriptionKey(darknessLevel);
				darknessTooltip.SetupTooltipContent(LocalizationManager.instance.LocalizeString(key),
					LocalizationManager.instance.LocalizeString(description), null, null, null);
			}
		}

		public void CreateAndSetupTooltip()
		{
			// A tooltip is built only when none was assigned in the inspector; the parent layout
			// is rebuilt at once so the new child is sized this frame.
			if (darknessTooltip == null)
			{
				TooltipContentAndVisibilityController tooltip = MonoSingleton<TooltipManager>.Instance.CreateAndSetupTooltip(content);
				darknessTooltip = tooltip;
				
				LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
			}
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
			// Opening sets content active, the opposite of closing.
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

		public bool IsInteractable
		{
			get => _isInteractable;
			set
			{
				// Toggling the GraphicRaycaster on this object, when there is one, is what blocks
				// or allows pointer input; the field only records the value.
				GraphicRaycaster raycastHandler = GetComponent<GraphicRaycaster>();
                if (raycastHandler != null)
                {
	                raycastHandler.enabled = value;
                }
				
				_isInteractable = value;
			}
		}
		
		public GameObject FirstSelected
		{
			get => firstSelected;
			set => firstSelected = value;
		}

		public void PunchEye()
		{
			// Tweens the eye tint to red over 0.1 s and back again through a two-loop yoyo.
			eye.DOColor(Color.red, 0.1f).SetLoops(2, LoopType.Yoyo);
		}
	}
}
