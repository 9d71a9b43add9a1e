/*
 * A base for effects that travel across the HUD. It holds the origin and target, start, middle and
 * end effect objects, and a completion callback, and its virtual hooks do nothing here.
 */
using System;
using UnityEngine;
public class MoveParticleFXOnHud : MonoBehaviour{

    public Action onComplete;

    public RectTransform originPos;
    public RectTransform targetPos;
    public GameObject particleFXStart;
    public GameObject particleFXMiddle;
    public GameObject particleFXEnd;

    public virtual void Init(){}
    public virtual void PlayStart(){}
    public virtual void PlayMovement(){}
    public virtual void PlayEnd(){}
}
