/*
 * Pushes theObject across the testbed hex board, relative to center. Both positions are snapped to
 * hex items on the board from FXTestbedController. The destination is the hex GetInLine returns
 * for the object's and center's coordinates at minus distance. A zero duration teleports the
 * object; otherwise a DOTween move runs.
 */
using DG.Tweening;
using Elrizo.Battlechest.Common.Hexes;
using Elrizo.Legends.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace Scenes.TestScenes.FXTester
{
    public class FXTestbedKnockBackAction : MonoBehaviour {
        public Transform theObject;
        public Transform center;
        public int distance;
        public float duration;

        public UnityEvent targetReached;
        public void Execute()
        {
            var board = FXTestbedController.Instance.Board();
            var bumpDistHex = board.PointToHexItem(center.position);
            var theObjectHex = board.PointToHexItem(theObject.position);
            HexCoord projDest = HexCoord.GetInLine(theObjectHex.coord, bumpDistHex.coord, -distance);           
            var projectileDest = board.GetHexItem(projDest);
            // The instant path never raises targetReached. Only the tween's completion does.
            if (duration == 0)
            {
                theObject.position = projectileDest.data.position;
            }
            else
            {
                theObject.transform.DOMove(projectileDest.data.position, duration).OnComplete(() =>
                {
                    targetReached.Invoke();
                });
            }
        }        
    }
}
