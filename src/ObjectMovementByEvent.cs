/*
 * Runs an iTween value tween from 0 to 1 and maps each tweened value onto the transform's local
 * position, local Euler angles, or both, moving between the configured from and to vectors.
 * TweenPlay builds the tween's Hashtable, caches the from-to differences and starts the tween; the
 * update callback passes each value to OnUpdate. Start calls TweenPlay when AutoPlay is set;
 * otherwise the tween runs only when TweenPlay is called from elsewhere. The onStart and
 * onComplete UnityEvents fire at the tween's start and end.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class ObjectMovementByEvent : MonoBehaviour
{
    /****************************************************************
      * Public members
      ****************************************************************/
    public bool AutoPlay;
    public float WaitTime;
    public float TweenTime;
    public iTween.LoopType LoopType;
    public iTween.EaseType EaseType;

    public bool Position;
    public Vector3 positionFrom;
    public Vector3 positionTo;

    public bool Rotation;
    public Vector3 rotateFrom;
    public Vector3 rotateTo;

    public OnStart onStart;
    public OnComplete onComplete;
    /****************************************************************
    * Nested classes
    ****************************************************************/
    [Serializable]
    public class OnStart : UnityEvent { }

    [Serializable]
    public class OnComplete : UnityEvent { }
    /// <summary>
    /// Cached differences (to minus from), written by TweenPlay before the tween begins and read on
    /// every OnUpdate.
    /// </summary>
    private Vector3 _positionTransition = Vector3.zero;
    private Vector3 _rotationTransition = Vector3.zero;

    /****************************************************************
          * Public methods
          ****************************************************************/

    // Use this for initialization
    void Start()
    {
        if (AutoPlay)
        {
            TweenPlay();
        }
    }

    public void TweenPlay()
    {
        Hashtable tweenVal = new Hashtable();
        tweenVal.Add("from", 0.0f);
        tweenVal.Add("to", 1.0f);
        tweenVal.Add("time", TweenTime);
        tweenVal.Add("delay", WaitTime);
        tweenVal.Add("looptype", LoopType);
        tweenVal.Add("easetype", EaseType);
        tweenVal.Add("onstart", (Action<object>)((object newVal) =>
        {
            // Applies value 0 so the transform is placed at the from pose when the tween starts.
            OnUpdate(0.0f);
            if (onStart != null)
            {
                onStart.Invoke();
            }
        }));
        tweenVal.Add("onupdate", (Action<object>)((object newVal) =>
        {
            OnUpdate((float)newVal);
        }));
        tweenVal.Add("oncomplete", (Action<object>)((object newVal) =>
        {
            if (onComplete != null)
            {
                onComplete.Invoke();
            }
        }));

        // The differences are fixed here, so changing the to fields while a tween runs has no
        // effect until TweenPlay is called again.
        _positionTransition = positionTo - positionFrom;
        _rotationTransition = rotateTo - rotateFrom;

        iTween.ValueTo(gameObject, tweenVal);
    }

    /****************************************************************
     * Private methods
     ****************************************************************/
    private void OnUpdate(float value)
    {
        if (Position)
        {
            // From (0,0,0) to (2,4,0) at value 0.5 gives (1,2,0).
            transform.localPosition = positionFrom + _positionTransition * value;
        }

        if (Rotation)
        {
            // Angles are interpolated per component, so going from 350 to 10 degrees passes
            // through 180 at value 0.5 instead of taking the short way.
            transform.localEulerAngles = rotateFrom + _rotationTransition * value;
        }
    }
}
