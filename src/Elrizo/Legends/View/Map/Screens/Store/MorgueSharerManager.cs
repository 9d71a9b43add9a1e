/*
 * Saves a copy of a UI hierarchy as a PNG in the save's history folder. Share turns this object on
 * and starts the coroutine. The coroutine clones the root under its own canvas, removes the two
 * buttons and grows the clone to fit its scroll content. It renders the camera into a temporary
 * texture sized to the clone and writes the encoded pixels to disk. It then turns itself off and
 * destroys everything under the canvas, including the clone.
 */
using Elrizo.Legends.Model.Metagame;
using System.Collections;
using System.IO;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Elrizo.Legends.View.Map.Screens.Store
{
	public class MorgueSharerManager : MonoBehaviour
	{
		public Camera cameraToUse;
		public Canvas canvas;

		public void Share( GameObject root )
		{
			gameObject.SetActive( true );
			StartCoroutine( ShareCoroutiine( root ) );
		}

		public IEnumerator ShareCoroutiine( GameObject root )
		{
			var clone = Instantiate( root, canvas.transform );

			var cloneRectTransform = clone.GetComponent<RectTransform>();

			Destroy( cloneRectTransform.FindDeepChild( "TryAgain" ).gameObject );
			Destroy( cloneRectTransform.FindDeepChild( "ShareButton" ).gameObject );

			cloneRectTransform.localScale = Vector3.one;

			var contentRect = cloneRectTransform.FindDeepChild( "ScrollContent" ).GetComponent<RectTransform>();
			LayoutRebuilder.ForceRebuildLayoutImmediate( cloneRectTransform );
			yield return null;

			// Height becomes the content height plus 400, e.g. 1200 becomes 1600, so the whole
			// list fits without scrolling.
			cloneRectTransform.sizeDelta = new Vector2( cloneRectTransform.sizeDelta.x, contentRect.sizeDelta.y + 400 );
			yield return null;

			var scrollRect = clone.GetComponentInChildren<ScrollRect>();
			// Clamped movement and no inertia keep the scroll view from moving during capture.
			scrollRect.movementType = ScrollRect.MovementType.Clamped;
			scrollRect.inertia = false;
			LayoutRebuilder.ForceRebuildLayoutImmediate( cloneRectTransform );
			yield return null;

			var rt = RenderTexture.GetTemporary( Mathf.RoundToInt( cloneRectTransform.sizeDelta.x ), Mathf.RoundToInt( cloneRectTransform.sizeDelta.y ) );

			cameraToUse.targetTexture = rt;
			cameraToUse.Render();
			yield return null;

			// ReadPixels reads from the active render texture, so the temporary one is swapped in
			// and the previous one restored.
			var lastRT = RenderTexture.active;

			RenderTexture.active = rt;
			var texture2D = new Texture2D( rt.width, rt.height, TextureFormat.RGB24, false );
			texture2D.ReadPixels( new Rect( 0, 0, rt.width, rt.height ), 0, 0 );
			RenderTexture.active = lastRT;

			cameraToUse.targetTexture = null;

			RenderTexture.ReleaseTemporary( rt );

			var content = texture2D.EncodeToPNG();
			File.WriteAllBytes( Path.Combine( MetagameManager.instance.SaveGameManager.GetHistoryParentFolder,
				"MORGUE/Morgue-" + MetagameManager.instance.SaveGameManager.SaveId + ".png" ), content );

			Destroy( texture2D );

			gameObject.SetActive( false );

			canvas.transform.GetChildren().ForEach( transform1 =>
			{
				Destroy( transform1.gameObject );
			} );
		}
	}
}
