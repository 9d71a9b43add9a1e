/*
 * Keeps a UI element pinned above a unit's head. Start reads the first Head attach point and
 * mirrors it for when the unit faces left. LateUpdate reprojects the point each frame through the
 * main camera, choosing the side from the sign of the unit graphic's x scale.
 */
using System.Collections.Generic;
using Elrizo.Legends.View.Game.Units;
using UnityEngine;

public class UpdateScreenPosition : MonoBehaviour
{
	public UnitViewComponent unitView;
	private Vector2 headPosLookRight;
	private Vector2 headPosLookLeft;
	private Camera mainCamera;
	private List<Vector2> headPoint = new List<Vector2>();

	private void Start()
	{
		if (unitView != null)
		{
			base.transform.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0f);
			unitView.AttachPointContainer.GetAttachPoints("Head", headPoint);
			if (headPoint.Count > 0)
			{
				headPosLookRight = headPoint[0];
				headPosLookLeft = new Vector2(-headPoint[0].x, headPoint[0].y);
				mainCamera = Camera.main;
				Vector3 position = mainCamera.WorldToScreenPoint((Vector2)unitView.transform.position + headPosLookRight + new Vector2((0f - Mathf.Sign(unitView.GraphicUnit.localScale.x)) / 7f, 0.25f));
				base.transform.GetComponent<RectTransform>().position = (Vector2)position;
			}
		}
	}

	private void LateUpdate()
	{
		if (!(unitView == null))
		{
			float num = 0f;
			float num2 = Mathf.Sign(unitView.GraphicUnit.localScale.x);
			Vector2 vector = headPosLookRight;
			if (num2 < 0f)
			{
				// Facing left uses the mirrored point plus 1/3 to the right: with a head point of
				// (0.2, 1.5) the offset becomes (-0.2 + 0.333, 1.75).
				num = 1f / 3f;
				vector = headPosLookLeft;
			}
			else
			{
				num = -1f / 3f;
				vector = headPosLookRight;
			}
			Vector3 position = mainCamera.WorldToScreenPoint((Vector2)unitView.transform.position + vector + new Vector2(num, 0.25f));
			base.transform.GetComponent<RectTransform>().transform.position = (Vector2)position;
		}
	}
}
