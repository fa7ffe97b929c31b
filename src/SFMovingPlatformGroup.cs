/*
 * Groups the SFMovingPlatform children found at start and drives them as one. Its own state,
 * chosen by the inherited activator logic, sets the activation and deactivation flags that the
 * platforms read when a leg ends. Each frame, Update counts locked and stopped platforms and stops
 * every platform while any is blocked. It then runs the base state check and restarts stopped
 * platforms when the group is active or a lock has just cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

public class SFMovingPlatformGroup : SFConstruction
{

    public bool loop = true;

    public int passiveState;

    public bool activation;

    /// <summary>
    /// Stays set while platforms finish their return trips; Update clears it once every platform is
    /// stopped.
    /// </summary>
    public bool deactivation;

    private bool groupLocked;

    private bool unlockGroup;

    private int stoppedCount = 0;

    private bool soundStarted = false;

    private List<SFMovingPlatform> movingPlatforms = new List<SFMovingPlatform>();

    protected override void Reset()
    {
        base.Reset();
        SetStateListLength(2);
        SetStateLabel(0, "Pasif");
        SetStateLabel(1, "Aktif");
        passiveState = 1;
    }
    protected override void Start()
    {
        base.Start();

        SFMovingPlatform[] platforms = GetComponentsInChildren<SFMovingPlatform>();
        foreach (var platform in platforms)
        {
            movingPlatforms.Add(platform);
        }
    }

    public override void OnStateChange()
    {
        if (currentState == passiveState)
        {
            DeactivateGroup();
        }
        else
        {
            ActivateGroup();
        }
    }

    private void ActivateGroup()
    {
        activation = true;

        // Reactivating while some platforms are at rest leaves deactivation set, so the restart
        // waits until all platforms have stopped and Update has cleared the flag.
        if (stoppedCount == 0)
        {            
            deactivation = false;
        }
    }

    private void DeactivateGroup()
    {
        activation = false;
        deactivation = true;
    }

    private void lockGroup()
    {
        if (soundStarted)
        {
            AkSoundEngine.PostEvent("PistonLoopStop", this.gameObject);
            AkSoundEngine.PostEvent("ElevatorStopSound", this.gameObject);
            soundStarted = false;
        }
        // Runs every frame while any platform is locked, so blocked and unblocked platforms alike
        // stay halted.
        foreach (var mp in movingPlatforms)
        {
			mp.StopPlatform();
        }
    }

    protected override void Update()
    {

        int lockedPlatformCount = 0;
        int stopped = 0;

        foreach (var mp in movingPlatforms)
        {
            if (mp.platformLocked)
            {
                lockedPlatformCount++;
            }
            if (mp.IsStopped())
            {
                stopped++;
            }
        }

        stoppedCount = stopped;
        if (stopped == movingPlatforms.Count)
        {
            if (soundStarted)
            {
                AkSoundEngine.PostEvent("PistonLoopStop", this.gameObject);
                AkSoundEngine.PostEvent("ElevatorStopSound", this.gameObject);
                soundStarted = false;
            }
            deactivation = false;
        }

        // lock groups platforms if any is locked
        if (lockedPlatformCount == 0 && groupLocked)
        {
            unlockGroup = true;
            groupLocked = false;
        }
        else if(lockedPlatformCount != 0)
        {
            lockGroup();
            groupLocked = true;
        }

        // Runs after the lock handling, so a lock found in this frame already keeps
        // StartAllPlatforms from running below.
        base.Update();

        if(groupLocked == false)
        {
            if (unlockGroup)
            {
                // After a lock clears, this restarts stopped platforms even if the group is
                // passive, but in that case MoveToTarget returns at once.
                StartAllPlatforms();
                unlockGroup = false;
            }
            else if(activation && !deactivation)
            {
                StartAllPlatforms();
            }

        }

    }

    private void StartAllPlatforms()
    {
        if (!soundStarted)
        {
            AkSoundEngine.PostEvent("PistonLoopStart", this.gameObject);
            soundStarted = true;
        }
        foreach (var mp in movingPlatforms)
        {
            // Only stopped platforms are started, so calling this on every active frame leaves
            // moving ones on their current leg.
            if (mp.IsStopped())
            {
                mp.StartPlatform();
            }
        }
    }

    public bool IsActive()
    {
        return currentState != passiveState;
    }
}
