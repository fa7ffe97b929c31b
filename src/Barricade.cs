/*
 * Runs a barricade that plays a formation sound, stops its particles after two seconds and can be
 * broken by a player who faces it. DestroyBarricade takes it off the scene manager's active list,
 * starts the destroy animation, frees the occupied door at half the animation length and destroys
 * the object at full length. ForceDestroy clears the list and the door and destroys it at once.
 * While it has a parent elevator, a kinematic dynamic-environment body entering its trigger stops
 * that elevator.
 */
using UnityEngine;

public class Barricade : InteractableObject
{
    /// <summary>
    /// Floored to an integer to pick the size-suffixed form and break sound events, e.g. 2.7 posts
    /// BarricadeForm2.
    /// </summary>
    public float size;
	public int ID = 0;
	private Animator _anim;

	public SFDoor occupiedDoor; // Reference to the door that the barricade is blocking
    public bool markedForDestroy;
    public SFElevator parentElevator;
    private MiniTimer timer;

    protected override void Start()
    {
        
        AnimationToggle = "barricadeStart";
        AnimationDuration = 1.2f;
	    base.Start();
		if (_anim == null)
		{
			_anim = GetComponentInChildren<Animator>();
		}

	    AkSoundEngine.PostEvent("BarricadeForm" + (int) Mathf.Floor(size), gameObject);

	    timer = TimeManager.instance.StartTimer(2f, () =>
	    {
	        // Expects the particle system on the third child; the timer handle is kept so
	        // OnDestroy and DestroyBarricade can cancel it.
	        Transform child = transform.GetChild(2);
	        if (child != null)
	        {
	           
	            ParticleSystem ps = child.GetComponent<ParticleSystem>();
	            if (ps != null)
	            {
	                ps.Stop();
                }
	        }
	    }, false);
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Cancelling keeps the pending particle-stop callback from running after the object is
        // gone.
        TimeManager.instance.CancelTimer(timer);
    }

    protected override void OnInteract()
    {
        // A break needs the player on ground or a bump and facing the barricade; the break runs
        // before OnEventCall(true).
        if (this != null && IsInteractable() && IsFacingTarget())
        {
            DestroyBarricade();
            OnEventCall(true);
        }
    }

    protected override void OnTriggerEnter(Collider col)
    {
        base.OnTriggerEnter(col);
        // Only barricades on an elevator react, and other barricades touching it are ignored.
        if (parentElevator == null || col.CompareTag(TagHelper.Barricade)) return;
        if (Utils.IsInLayer(LayerMask.GetMask(LayerHelper.DynamicEnvironment), col.gameObject.layer))
        {
            Rigidbody rgb = col.gameObject.GetComponent<Rigidbody>();
            if (rgb != null && col.gameObject.GetComponent<Rigidbody>().isKinematic)
            {
                parentElevator.StopElevator();
            }
        }
    }

    public void ForceDestroy()
    {
        markedForDestroy = true;
        GameSceneManager.instance.activeBarricadeList.Remove(gameObject);

        if (occupiedDoor != null)
        {
            occupiedDoor.isOccupiedByBarricade = false;
        }
        Destroy(gameObject);
    }
    public void DestroyBarricade()
    {
        markedForDestroy = true;
        _anim.SetTrigger("destroy");
        GameSceneManager.instance.activeBarricadeList.Remove(gameObject);
        AkSoundEngine.PostEvent("BarricadeBreak" + (int)Mathf.Floor(size), gameObject);
        // The first child goes at once while the rest stays for the destroy animation.
        Destroy(transform.GetChild(0).gameObject);
        // Cancel the existing timer on the barricade since is not needed. 
        TimeManager.instance.CancelTimer(timer);
        // With the 1.2 s duration set in Start, the door is freed after 0.6 s and the object
        // destroyed after 1.2 s.
        TimeManager.instance.StartTimer(AnimationDuration / 2.0f, () =>
        {
            if (occupiedDoor != null)
            {
                occupiedDoor.isOccupiedByBarricade = false;
            }
            
        },false);
        TimeManager.instance.StartTimer(AnimationDuration, () =>
        {
            Destroy(gameObject);
        }, false);
    }

    private   bool IsFacingTarget()
	{
		if (gameObject == null) return false;
		
		PlayerControllerv1 activePlayer = GameSceneManager.instance.GetActivePlayerController();
		bool isTargetAvailable = false;
		if ((!activePlayer.IsOnBump()) && (!activePlayer.IsOnGroundState())) return false;
		var xDistance = gameObject.transform.position.x - activePlayer.transform.position.x;
		
		// xDistance is barricade x minus player x, so facing left needs it negative and facing
		// right positive; equal x never counts.
		if ((activePlayer.FacingLeft && xDistance < 0) || (!activePlayer.FacingLeft && xDistance > 0)) isTargetAvailable = true;
		return isTargetAvailable;
	}

    private void AddTrigger()
    {
        BoxCollider collider = GetComponent<BoxCollider>();

        if (collider)
        {
            BoxCollider triggerCollider = gameObject.AddComponent<BoxCollider>();
            triggerCollider.isTrigger = true;
            // Each trigger axis is the solid collider's world size plus one, divided by local
            // scale, e.g. world width 2 at scale 2 gives (1+2)/2 = 1.5.
            triggerCollider.size = new Vector3((1+ collider.bounds.extents.x * 2) / gameObject.transform.localScale.x, (1+ collider.bounds.extents.y * 2) / gameObject.transform.localScale.y, 1);
        }
    }

    private void RemoveTrigger()
    {
        BoxCollider[] colliders = GetComponents<BoxCollider>();
        for (int i = colliders.Length-1; i >= 0; i--)
        {
            if (colliders[i].isTrigger)
            {
                Destroy(colliders[i]);
            }
        }
    }

    private void RemoveBoxColliders()
    {
        BoxCollider[] colliders = GetComponents<BoxCollider>();
        for (int i = colliders.Length-1; i >= 0; i--)
        {
            Destroy(colliders[i]);
        }
    }

   

    public void GoToLoop()
    {
        // Fetches the animator itself, so it works even before Start has assigned it.
        _anim = GetComponentInChildren<Animator>();
        _anim.Play("Loop");
    }
}
