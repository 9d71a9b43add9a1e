/*
 * Widens this RectTransform, and optionally a layout group's side padding, by the width the safe
 * area takes from its parent. This undoes the safe-area inset horizontally.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Utils
{
	public class SafeAreaUndo : MonoBehaviour
	{
		[SerializeField] private RectTransform safeArea;
		[SerializeField] private LayoutGroup   layoutGroup;
		private RectTransform rectTransform;
		private RectTransform safeParent;
		private Vector2       sizeDeltaOrig;
		private RectOffset    rectOffsetOrig;
		private float         oldDiff;


		private void Awake ()
		{
			safeParent = safeArea.parent.GetComponent<RectTransform>();

			rectTransform = GetComponent<RectTransform>();
			sizeDeltaOrig = rectTransform.sizeDelta;

			if ( layoutGroup != null )
			{
				// The padding is copied field by field, so the saved values stay fixed while
				// Update edits the live padding.
				rectOffsetOrig = new RectOffset();
				rectOffsetOrig.left = layoutGroup.padding.left;
				rectOffsetOrig.right = layoutGroup.padding.right;
				rectOffsetOrig.top = layoutGroup.padding.top;
				rectOffsetOrig.bottom = layoutGroup.padding.bottom;
			}
		}

		public void Update ()
		{
			float saw = safeArea.rect.width;
			var diff = safeParent.rect.width - saw;

			// oldDiff starts at 0, so nothing changes until an inset appears, and later work
			// happens only when the inset width changes.
			if ( Mathf.Approximately( diff, oldDiff ) )
			{
				return;
			}

			oldDiff = diff;

			// The size is rebuilt from the originals each time rather than accumulated: a parent
			// 1000 wide with a safe area 920 wide gives 80 more width and 40 more padding per
			// side.
			rectTransform.sizeDelta = sizeDeltaOrig + Vector2.zero.WithX( diff );

			if ( layoutGroup != null )
			{
				layoutGroup.padding.left = Mathf.RoundToInt( rectOffsetOrig.left+ diff/2f );
				layoutGroup.padding.right = Mathf.RoundToInt( rectOffsetOrig.right+diff/2f );
			}
		}
	}
}
