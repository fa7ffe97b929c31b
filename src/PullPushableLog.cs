/*
 * A pull-push log that, while moving with lockRotation set, checks whether both top corners are
 * over water. If they are, it eases its z rotation level and freezes z rotation. Otherwise it
 * restores the constraints saved at Start. Being over water marks it as floating, and PullPushable
 * then keeps blocks stacked on it non-kinematic. Standing on something clears that mark.
 */
using UnityEngine;

public class PullPushableLog : PullPushable
{
    public bool lockRotation = true;

    RigidbodyConstraints _rbConstraints;
    float theAngle;
    float startAngle;

    protected override void Start()
    {
        base.Start();
        if (_rb != null) _rbConstraints = _rb.constraints; //zapamietuje poczatkowe ograniczenia rigidbody
        SetSoundMaterial("Log");
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        // The relative top-right matches the real top-right corner only in the upright quarter
        // (315 to 45 degrees). That quarter targets 0; every other quarter targets 180.
        float finalAngle = _relativeTopRightPoint == _rightTopPoint.position ? 0 : 180; //docelowa rotacja klocka

        if (isMoving && lockRotation)
        { //jezeli sie ruszamy i rotacja jest zablokowana, by nie przewrocic sie do wody
            RaycastHit leftHit = new RaycastHit();
            RaycastHit rightHit = new RaycastHit();
            // The casts also hit trigger colliders, so trigger-only water volumes count; the
            // Camera and Default layers are excluded.
            Physics.Raycast(_relativeTopRightPoint, Vector3.down, out rightHit, 0.9f, ~LayerMask.GetMask(LayerHelper.Camera, LayerHelper.Default), QueryTriggerInteraction.Collide);
            Physics.Raycast(_relativeTopLeftPoint, Vector3.down, out leftHit, 0.9f, ~LayerMask.GetMask(LayerHelper.Camera, LayerHelper.Default), QueryTriggerInteraction.Collide);

            if (rightHit.collider != null && leftHit.collider != null)
            {
                if (rightHit.collider.gameObject.layer == LayerMask.NameToLayer(LayerHelper.Water) && leftHit.collider.gameObject.layer == LayerMask.NameToLayer(LayerHelper.Water))
                {//jezeli oba punkty sa nad woda
                    
                    // Example: at z 350 the target becomes 360, so the lerp moves to 351 instead
                    // of swinging back through 180.
                    if (finalAngle == 0) //jezeli przechylony powyzej 180, to obracamy do 360 zamiast do 0
                    {
                        if (gameObject.transform.eulerAngles.z > 180) finalAngle = 360; 
                    }

                    // Each step covers 10% of the remaining gap and snaps to the target once it is
                    // within 1 degree.
                    theAngle = Mathf.Abs(finalAngle - gameObject.transform.eulerAngles.z) < 1f ? finalAngle : Mathf.Lerp(gameObject.transform.eulerAngles.z, finalAngle, 0.1f);
                    gameObject.transform.rotation = Quaternion.Euler(new Vector3(gameObject.transform.eulerAngles.x, gameObject.transform.eulerAngles.y, theAngle));
                    
                    // The saved constraints plus a z freeze, so the other axes keep their original
                    // setup.
                    _rb.constraints = _rbConstraints | RigidbodyConstraints.FreezeRotationZ; // blokowanie rotacji
                    isFloatingOnWater = true;
                } else
                {
                    _rb.constraints = _rbConstraints; // czyszczenie rotacji
                }
            } else
            {
                _rb.constraints = _rbConstraints; // czyszczenie rotacji
            }
        }

        // isFloatingOnWater is never cleared on leaving water; only resting on something resets
        // it.
        if (isBelowOccupied)
        {
            isFloatingOnWater = false;
        }
    }
}
