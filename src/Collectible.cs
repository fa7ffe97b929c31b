using UnityEngine;

public class Collectible : MonoBehaviour
{
    public int id;
    public ParticleSystem particle;
    public WindZone wind;
    private Animator _anim;
    private BoxCollider _coll;

    private Renderer _rend;

    /*Method to initialize variables*/
    public void Start()
    {
        // Collected state is looked up by id in CollectibleManager. Start continues caching
        // components even if this hides the object.
        gameObject.SetActive(CollectibleManager.instance.isVisible(id));
        _anim = GetComponentInChildren<Animator>();
        _coll = GetComponent<BoxCollider>();
        _rend = GetComponentInChildren<Renderer>();
    }

    /*Method that will execute when some other collider enters the trigger*/
    public void OnTriggerEnter()
    {
        //Plays the SFX that the Collectible has been collected
        AkSoundEngine.PostEvent("Collectible", gameObject);

        //Changes the state to collected with the manager
        CollectibleManager.instance.Collect(id);

        /*Deactivates the collider and moves the animation forward on the animator*/
        _coll.enabled = false;
        // The collider is disabled before the animation so the trigger cannot collect a second
        // time.
        _anim.SetTrigger("pickUp");
        wind.gameObject.SetActive(true);

        //Set a timer to stop the particle system
        TimeManager.instance.StartTimer(1.0f, delegate ()
        {
            // Emission stops at 1 s while the object stays active until the 2 s timer, so
            // particles already emitted can finish.
            particle.Stop();
        },
        false
        );
        //Set a timer to disable the gameObject
        TimeManager.instance.StartTimer(2.0f, delegate ()
        {
            gameObject.SetActive(false);
        },
        false
        );
    }
}
