/*
 * Measures a capture area from marker children. InitPos picks the first StartMarker, the last
 * EndMarker and the highest TopMarker. FullRect then builds a world rect from the start marker, so
 * InitPos must run first.
 */
using System.Linq;
using Elrizo.Legends.Utils;
using UnityEngine;

public class SkillTooltipScreenshotBounds : MonoBehaviour
{
   private Transform    startMarker;
   private Vector2      realSize;

   public Vector2 InitPos()
   {
      var transforms = this.transform.GetChildrenRecursive();
      startMarker                                      = transforms.First(transform1 => transform1.name == "StartMarker");
      var endMarker                                    = transforms.Last(transform1 => transform1.name == "EndMarker");
      var topMarker                                    = transforms.Where(transform1 => transform1.name == "TopMarker")
                                                                   .Max(transform1 => transform1.position.y);
      // Start (1, 2), end x 5 and top y 6 give size (4, 4). A missing marker makes First, Last or
      // Max throw.
      realSize = new Vector2(endMarker.position.x - startMarker.position.x, topMarker - startMarker.position.y);
      Debug.Log($"{gameObject.name} - {startMarker} - {endMarker.position.x} - {topMarker}");
      return realSize;
   }

   public Rect FullRect(Vector2 size)
   {
      var start = (Vector2) startMarker.position;
      var end   = start + size;
      // Start (1, 2) with size (4, 4) spans x 1 to 5 and y 2 to 6.
      return Rect.MinMaxRect(start.x, start.y, end.x, end.y);
   }
}
