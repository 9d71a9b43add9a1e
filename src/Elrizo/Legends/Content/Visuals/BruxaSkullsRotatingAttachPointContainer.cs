/*
 * Places skull attach points evenly around a squashed circle that turns over time, centred
 * circleCenterYOffset away from the origin on y. Names are the prefix plus a 1-based skull number,
 * as in the bobbing variant.
 */
using System.Collections.Generic;
using Elrizo.Legends.Utils;
using Elrizo.Legends.View.Game.FX;
using UnityEngine;

namespace Elrizo.Legends.Content.Visuals
{
    public class BruxaSkullsRotatingAttachPointContainer : MonoBehaviour, AttachPointContainer
    {
        public string prefix;
        public Transform referenceTransform;
        public float rotationPeriod;
        public float circleCenterYOffset;
        public float circleRadius;
        public float circleSquashFactor;
        public int maxSkulls;
        public void GetAttachPoints(string name, List<Vector2> resultList)
        {
            if (name.StartsWith(prefix))
            {
                int index = int.Parse(name.Substring(prefix.Length))-1;
                // An index equal to maxSkulls is also accepted. It lands at 360°, the same spot as
                // index 0.
                if (index <= maxSkulls)
                {
                    var offsetVector = GetSkullOffset(index);
                    resultList.Add(offsetVector);
                }
            }
        }

        /// <summary>
        /// Gives the fraction of a full turn. Example: rotationPeriod 0.5 at 3 seconds gives 1.5 %
        /// 1 = 0.5, which is half a turn.
        /// </summary>
        public float RotationPercent => (Time.timeSinceLevelLoad * rotationPeriod) % 1f;

        public Transform ReferenceTransform => referenceTransform;


        public Vector2 GetSkullOffset(int index)
        {
            Vector3 centerPointOfCircle = Vector3.zero.WithY(circleCenterYOffset);
            Vector3 offsetToCenterOfTheElipse = Vector3.right * circleRadius;
            float angleSpacing = 360f/maxSkulls;
            // Gives each skull an evenly spaced start angle; for example, 4 skulls put index 1 at
            // 90°. The time rotation is applied before the y squash, so the path stays an ellipse.
            var vectorOffset = Quaternion.Euler(0f, 0f, angleSpacing*index)*offsetToCenterOfTheElipse;
            vectorOffset = Quaternion.Euler(0f, 0f, RotationPercent*360f)*vectorOffset;
            vectorOffset.y *= circleSquashFactor;
            return centerPointOfCircle + vectorOffset;
        }
    }
}
