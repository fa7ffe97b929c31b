/*
 * A crystal that only the player-tagged character can siphon, when grounded or on a bump and
 * facing it. A siphon clears the range flags but keeps the object active, and starts the shatter
 * animation and sound. At 4.5 seconds a timer turns off the wind zone, explodes the fragments,
 * hides the collider and reports the crystal id. At 10 seconds a second timer hides the particles.
 * The siphon events fire after their delays.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Crystal : InteractableObject
{
  private PlayerControllerv1 player;
  
  [SerializeField]
  public List<UnityEvent> OnSiphonActions;
  
  public FracturedObject crystal;
  public GameObject crystalCollider;
  public ParticleSystem particle;
  
  public float rotationSpeed;

  public int id;
  
  protected override void OnTriggerEnter(Collider col)
  {
    if (col.CompareTag(TagHelper.Player))
    {
      IsInteractableByPlayer = true;
    }
  }
  
  protected override void OnTriggerExit(Collider col)
  {
    if (col.CompareTag(TagHelper.Player))
    {
      IsInteractableByPlayer = false;
    }
  }
  
  protected override void Start()
  {
    AnimationToggle = "siphonStart";
    AnimationDuration = 5.5f;
    base.Start();
  }

  private void Update()
  {
    // Turns the crystal by rotationSpeed degrees every frame, so the spin rate follows the frame
    // rate.
    crystal.transform.Rotate(0, rotationSpeed, 0);
  }

  protected override void OnInteract()
  {
    if (IsInteractable() && SnapPlayer())
    {
      OnEventCall(true);
      crystal.GetComponent<Animator>().SetTrigger("shatter");
      AkSoundEngine.PostEvent("CrystalBreak", gameObject);

      var mod = particle.main;
      mod.startLifetime = 0.75f;

      TimeManager.instance.StartTimer(4.5f, () =>
      {
        player.GetComponentInChildren<PlayerAnimationFrameEventHandler>().DisableWindZone();
        particle.Stop();
        crystal.Explode(crystal.transform.position, 750);
        crystalCollider.SetActive(false);
        SteamworksManager.instance.GetCrystal(id);
      }, false);
      TimeManager.instance.StartTimer(10f, () =>
      {
        particle.gameObject.SetActive(false);
      }, false);

      if (OnSiphonActions != null)
      {
        // Loops over EventDelays, so OnSiphonActions needs at least that many entries; entry i
        // fires after delay i.
        for (int i = 0; i < EventDelays.Count; i++)
        {
          InvokeEvent(OnSiphonActions[i], EventDelays[i]);
        }
      }
    }
  }

  protected override bool SnapPlayer()
  {
    // The character is cached here because the 4.5-second timer reads it later.
    player = GameSceneManager.instance.GetActivePlayerController();
    // Facing left, the character must stand to the crystal's right (positive x difference); facing
    // right, it must stand to the left.
    bool isFacingCrystal = player.FacingLeft ? player.transform.position.x - transform.position.x > 0 : player.transform.position.x - transform.position.x < 0;

    if (player.IsOnBump() || player.IsOnGroundState())
    {
      if (isFacingCrystal)
      {
        return true;
      }
    }

    return false;
  }
}
