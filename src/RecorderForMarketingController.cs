/*
 * Renders spawned prefabs or particle systems frame by frame into transparent PNG sequences under
 * ExtraSaves/ForMarketing. Each Export coroutine keeps one spawned instance alive, fixes game time
 * per frame and calls TakeImage once per frame. TakeImage frames the main camera on the shared
 * bounds field, and SaveImage renders into a temporary texture that ToTexture2D reads back.
 * Because bounds and currentGO are shared, exports must run one after another.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Elrizo.Legends.Utils;
using Scenes.DevScenes.RecorderForMarketing;
using UnityEngine;

public class RecorderForMarketingController : MonoBehaviour
{
   private string IMAGES_FOLDER_ROOT = Path.Combine("ExtraSaves", "ForMarketing");

   public BoxCollider2D bounds;
   public GameObject defaultDynamicPrefab;
   public float boundsOffset;

   /// <summary>
   /// The single live capture instance, destroyed when the next Export starts.
   /// </summary>
   private GameObject currentGO;

   /// <summary>
   /// Hides every item already in the scene so only the spawned copy shows up in captures.
   /// </summary>
   void Awake()
   {
      var items = FindObjectsOfType<RecorderForMarketingItem>();
      foreach ( var item in items )
         item.gameObject.SetActive(false);
   }

   public void Update()
   {
      Input.GetKeyDown(KeyCode.E);
   }

   public IEnumerator Export( List<GameObject> prefabs)
   {
      foreach ( var prefab in prefabs )
      {
         yield return StartCoroutine(Export(prefab));
         yield return null;
      }
   }

   public IEnumerator Export( GameObject prefab)
   {
      //Destroy current
      if(currentGO!=null)
      {
         Destroy(currentGO);
         currentGO = null;
      }

      // Game time now advances exactly 1/60 s per rendered frame, so each yield below moves
      // animations by one 60 fps step.
      Time.captureDeltaTime = 1.0f / 60.0f; //60 fps
      // Waiting a frame lets the pending Destroy take effect before the next instance is spawned.
      yield return null;
      var recorderForMarketingItem = prefab.GetComponentInChildren<RecorderForMarketingItem>();
      // A prefab without its own item is wrapped by the default dynamic template, which is
      // modified in place.
      if ( recorderForMarketingItem == null )
      {
         //Adding a dynamic prefab
         recorderForMarketingItem = defaultDynamicPrefab.GetComponentInChildren<RecorderForMarketingItem>();
         recorderForMarketingItem.prefab = prefab;
         defaultDynamicPrefab.name = prefab.name + "_Dyn";
      }
      var newGraphicS = Instantiate(recorderForMarketingItem.gameObject, Vector3.zero, Quaternion.identity);
      newGraphicS.SetActive(true);
      currentGO = newGraphicS;
      var graphic = newGraphicS.GetComponentInChildren<RecorderForMarketingItem>();
      if ( graphic != null )
      {
         bounds     = graphic.bounds;
         var totalFrameCounter = 1;
         var framesToCapture = graphic.frames;
         var rootFolder = Path.Combine(IMAGES_FOLDER_ROOT, recorderForMarketingItem.name);
         // Counting starts at 1 and names use counter+1, so frames = 4 gives three images,
         // Frame_002 to Frame_004.
         while ( totalFrameCounter < framesToCapture )
         {
            TakeImage(rootFolder, string.Format("Frame_{0:D3}", totalFrameCounter+1));
            yield return null;
            totalFrameCounter++;
         }
      }
   }

   public IEnumerator Export(ParticleSystem particleSystem, string name)
   {
      var rootFolder = Path.Combine(IMAGES_FOLDER_ROOT, name);
      yield return StartCoroutine(ExportParticleSystem(particleSystem, rootFolder));
   }

   public IEnumerator ExportParticleSystem(ParticleSystem particleSystem, string folder)
   {
      var totalFrameCounter = 1;
      
      var frameIndex = 0;
      // Each pass advances the simulation by 1/60 s without restarting it and then captures,
      // producing Frame_001 to Frame_060.
      while ( frameIndex < 60)
      {
         particleSystem.Simulate(1.0f / 60.0f, true, false);
         yield return null;
         TakeImage(folder, string.Format("Frame_{0:D3}", frameIndex +1));
         totalFrameCounter++;
         
         frameIndex++;
      }
   }

   public void TakeImage(string folder, string imageName)
   {
      var camera = Camera.main;
      // Centers the camera on the collider offset and sets the half-height so the bounds height
      // fills the view; size (4, 2) gives orthographicSize 1.
      camera.transform.position              = camera.transform.position.WithX(bounds.offset.x)
                                                     .WithY(bounds.offset.y);
      camera.orthographicSize = bounds.size.y / 2;
      SaveImage(folder, camera, bounds.size, imageName);
   }

   public void SaveImage(string imagesFolder, Camera theCamera, Vector2 size, string id)
   {
      Directory.CreateDirectory(imagesFolder);
      // The texture uses 200 pixels per world unit plus a 32-bit depth buffer, so size (4, 2)
      // yields 800x400.
      var tempRT           = RenderTexture.GetTemporary(
                                                        Mathf.RoundToInt(size.x * 200),
                                                        Mathf.RoundToInt(size.y * 200),
                                                        32,
                                                        RenderTextureFormat.ARGB32);
      // A fully transparent background keeps alpha around the item in the PNG.
      theCamera.backgroundColor = Color.black.WithA(0);
      theCamera.targetTexture   = tempRT;
      theCamera.Render();
      var imageFileName = Path.Combine(imagesFolder, id + ".png");
      Debug.Log("Saving Image: " + imageFileName);
      var tex = ToTexture2D(tempRT);
      File.WriteAllBytes(imageFileName, tex.EncodeToPNG());
      Destroy(tex);
      theCamera.targetTexture = null;
      RenderTexture.ReleaseTemporary(tempRT);
   }

   /// <summary>
   /// Leaves RenderTexture.active set to the given texture, and the caller must Destroy the
   /// returned Texture2D.
   /// </summary>
   private static Texture2D ToTexture2D(RenderTexture renderTexture)
   {
      Texture2D tex = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGBA32, false);
      RenderTexture.active = renderTexture;
      tex.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
      tex.Apply();
      return tex;
   }
}
