/*
 * Shows a row of arena diversifiers by cloning a hidden template item into a container. The bar's
 * CanvasGroup starts transparent and becomes visible once an item is added. Clear destroys the
 * clones but leaves the alpha as it is.
 */
using Elrizo.Legends.Model.Metagame.Arena;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Elrizo.Legends.View.Metagame.Screens.Arena
{
	public class UIArenaDiversifierBar : MonoBehaviour
	{
		public UIArenaDiversifierItem prefab;
		public Transform container;

		[NonSerialized] public List<UIArenaDiversifierItem> items = new List<UIArenaDiversifierItem>();

		private CanvasGroup arena;

		private void Awake()
		{
			// The template stays inactive and is used only for cloning.
			prefab.gameObject.SetActive(false);

			arena = GetComponent<CanvasGroup>();
			if (arena != null)
			{
				arena.alpha = 0;
			}
		}

		public void AddDiversifier(ArenaDiversifier diversifier, bool isActive = true, Action<ArenaDiversifier> clickAction = null, int position = 0, bool withAnim = false) 
		{
			var item = Instantiate<UIArenaDiversifierItem>(prefab, container);
			// Clones start inactive because the template is inactive, so each one is switched on
			// here.
			item.gameObject.SetActive(true);
			item.name = diversifier.id;
			item.SetDiversifier(diversifier, isActive, clickAction, position, withAnim);
			this.items.Add(item);

			if (arena != null)
			{
				arena.alpha = 1;
			}
		}

		public void Clear()
		{
			foreach (var item in items)
			{
				Destroy(item.gameObject);
			}
			items.Clear();
		}
	}
}
