/*
 * Lets the active character, while on the ground, place a barricade just ahead of the way it
 * faces. Barricade first checks that the spot in front is clear. It then casts rays down from a
 * near point and a far point, requires both to land on the same valid ground, and asks
 * GetAvailableBarricadePrefab for a prefab whose height fits. The new barricade is parented to the
 * ground under the far point. Each refusal after the first guard fires OnInteractUnable and
 * returns. Spawned barricades go into the scene manager's shared activeBarricadeList, which
 * DestroyAllBarricades walks.
 */
using UnityEngine;

public class BarricadeGenerator : MonoBehaviour
{
  private PlayerControllerv1 playerController;
  private Transform _upperCheck;
  
  private void Start()
  {
    // Needs a child named Model with a child named UpperCheck; every probe position below is
    // offset from that point.
    _upperCheck = transform.Find("Model").Find("UpperCheck");
    playerController = GetComponent<PlayerControllerv1>();
  }
  
  public void Barricade()
  {
    // Only the character currently in control, standing on the ground, may place a barricade;
    // otherwise this returns without firing the unable event.
    if (playerController != GameSceneManager.instance.GetActivePlayerController() || !playerController.IsOnGroundState()) return;
    
    // Turns facing into a sign: facing right gives 1*2-1 = 1 and facing left gives 0*2-1 = -1, so
    // every offset below mirrors toward the side being faced.
    int _FacingInt = !playerController.FacingLeft ? 1 : 0;
    _FacingInt = _FacingInt * 2 - 1;
    // Centre of the clearance box, 0.4 ahead of and 0.25 above the upper check point; its y is
    // also the start height of all four down rays.
    Vector3 bottomNearStartPos = _upperCheck.position + new Vector3(0.4f * _FacingInt, 0.25f, 0);
    Vector3 bottomBoxExtends = new Vector3(0.375f, 0.05f, 0.5f);

    // CheckBox takes half-extents, so this tests a 0.75 x 0.1 x 1 box on every layer (~0) against
    // solid colliders only; any overlap means the spot is blocked.
    bool isHittingObstacle =
      Physics.CheckBox(
        bottomNearStartPos,
        bottomBoxExtends,
        Quaternion.identity,
        ~0,
        QueryTriggerInteraction.Ignore);

    if (isHittingObstacle)
    {
      playerController.OnInteractUnable.Invoke();
      return;
    }
    
    // When the magical form places a barricade, it must also not overlap the other character: a
    // box of half-extents 1 x 2 x 0.5, centred 0.5 below the upper check point, tested on the
    // Player layer only.
    if (playerController.CompareTag(TagHelper.MagicalForm))
    {
      Vector3 playerBoundsPos = _upperCheck.position + new Vector3(0.4f * _FacingInt, -0.5f, 0);
      Vector3 playerBoundsScale = new Vector3(1, 2, 0.5f);

      bool isHittingPlayer =
        Physics.CheckBox(
          playerBoundsPos,
          playerBoundsScale,
          Quaternion.identity,
          LayerMask.GetMask(LayerHelper.Player),
          QueryTriggerInteraction.Ignore);

      if (isHittingPlayer)
      {
        playerController.OnInteractUnable.Invoke();
        return;
      }
    }
    
    // Ray origins sit at the box's far and near edges, ±0.375 from its centre; facing right, they
    // are +0.775 and +0.025 from the upper check x.
    Vector3 bottomFarStartPos = bottomNearStartPos + new Vector3(0.375f * _FacingInt, 0, 0);
    Vector3 bottomNearVal = bottomNearStartPos + new Vector3(-0.375f * _FacingInt, 0, 0);

    // Downward rays up to 2.7 long that ignore triggers measure the solid ground under each edge.
    bool farHit = Physics.Raycast(
      bottomFarStartPos, Vector3.down,
      out RaycastHit bottomFar, 2.7f,
      ~LayerMask.GetMask(LayerHelper.MagicalForm, LayerHelper.Camera, LayerHelper.Ignore, LayerHelper.IgnorePlayer),
      QueryTriggerInteraction.Ignore);
    bool nearHit = Physics.Raycast(
      bottomNearVal, Vector3.down,
      out RaycastHit bottomNear, 2.7f,
      ~LayerMask.GetMask(LayerHelper.MagicalForm, LayerHelper.Camera, LayerHelper.Ignore, LayerHelper.IgnorePlayer),
      QueryTriggerInteraction.Ignore);
    
    // The same rays again, but reporting trigger colliders too; they are used only to find a
    // pressure plate under either edge.
    bool triggerRayFarHit = Physics.Raycast(
      bottomFarStartPos, Vector3.down,
      out RaycastHit bottomTriggerFar, 2.7f,
      ~LayerMask.GetMask(LayerHelper.MagicalForm, LayerHelper.Camera, LayerHelper.Ignore, LayerHelper.IgnorePlayer),
      QueryTriggerInteraction.Collide);
    bool triggerRayNearHit = Physics.Raycast(
      bottomNearVal, Vector3.down,
      out RaycastHit bottomTriggerNear, 2.7f,
      ~LayerMask.GetMask(LayerHelper.MagicalForm, LayerHelper.Camera, LayerHelper.Ignore, LayerHelper.IgnorePlayer),
      QueryTriggerInteraction.Collide);
    
    // Refuses if either trigger-aware ray first meets a trigger that carries SFPressurePlate.
    if (
      (triggerRayFarHit && bottomTriggerFar.collider.isTrigger &&
       bottomTriggerFar.collider.GetComponent<SFPressurePlate>() != null) ||
      (triggerRayNearHit && bottomTriggerNear.collider.isTrigger &&
       bottomTriggerNear.collider.GetComponent<SFPressurePlate>() != null))
    {
      playerController.OnInteractUnable.Invoke();
      return;
    }
    
    if (farHit && nearHit)
    {
      bool farHitValidLayer = false;
      bool nearHitValidLayer = false;
      
      // A hit counts as valid ground if it is on the static environment layer, or on the dynamic
      // environment layer and has an SFElevator.
      if ((Utils.IsInLayer(LayerMask.GetMask(LayerHelper.StaticEnvironment), bottomFar.collider.gameObject.layer)) || 
          (Utils.IsInLayer(LayerMask.GetMask(LayerHelper.DynamicEnvironment), bottomFar.collider.gameObject.layer) && 
          bottomFar.collider.gameObject.GetComponent<SFElevator>())) farHitValidLayer = true;
      if ((Utils.IsInLayer(LayerMask.GetMask(LayerHelper.StaticEnvironment), bottomNear.collider.gameObject.layer)) || 
          (Utils.IsInLayer(LayerMask.GetMask(LayerHelper.DynamicEnvironment), bottomNear.collider.gameObject.layer) && 
          bottomNear.collider.gameObject.GetComponent<SFElevator>())) nearHitValidLayer = true;

      // Both edges must rest on valid ground of one layer, so a barricade cannot straddle static
      // ground and an elevator.
      if (farHitValidLayer && nearHitValidLayer && bottomFar.collider.gameObject.layer == bottomNear.collider.gameObject.layer)
      {
        float biggerDist = Mathf.Max(bottomFar.distance, bottomNear.distance);
        float smallerDist = Mathf.Min(bottomFar.distance, bottomNear.distance);

        // The nearer ground must lie within 1.8 of the ray origins; the other edge may still drop
        // up to the 2.7 ray length.
        if (smallerDist < 1.8f)
        {
          GameObject barricadePrefab =
            GetAvailableBarricadePrefab(bottomFar, bottomNear, out int index);

          if (barricadePrefab)
          {
            SFElevator farColliderElevator = bottomFar.collider.GetComponent<SFElevator>();
            SFElevator nearColliderElevator = bottomNear.collider.GetComponent<SFElevator>();
            
            // Placement goes ahead only if neither edge is on an elevator or both rest on the very
            // same elevator.
            bool neitherHitIsElevator = farColliderElevator == null && nearColliderElevator == null;
            bool bothHitSameElevator = farColliderElevator != null && nearColliderElevator != null && farColliderElevator == nearColliderElevator;
            
            if (neitherHitIsElevator || bothHitSameElevator)
            {
              playerController.OnBarricade.Invoke();
              GameObject barricade = Instantiate(barricadePrefab);
              Collider nonTrigger = ColliderHelper.GetNonTriggerCollider(barricade.transform.GetChild(0).gameObject);
              // Parented to the far hit's object, so the barricade moves with an elevator it
              // stands on.
              barricade.transform.parent = bottomFar.collider.gameObject.transform;
              // X is the box centre and z is the character's. The y puts the bottom of the solid
              // collider on the lower ground point: origin y 5.25, distances 1.0 and 1.5 and
              // half-height 0.5 give 5.25 - 1.5 + 0.5 = 4.25.
              barricade.transform.position = new Vector3(
                _upperCheck.position.x + 0.4f * _FacingInt,
                bottomNearStartPos.y - biggerDist + nonTrigger.bounds.extents.y,
                transform.position.z
              );
              Barricade barricadeScript = barricade.GetComponent<Barricade>();
              // ID records which prefab slot was used; parentElevator stays null unless the far
              // ground is an elevator.
              barricadeScript.ID = index;
              barricadeScript.parentElevator = farColliderElevator;

              // With more than two barricades already listed, DestroyBarricade is called on the
              // first entry before the new one is added.
              if (GameSceneManager.instance.activeBarricadeList.Count > 2)
              {
                GameSceneManager.instance.activeBarricadeList[0].GetComponent<Barricade>().DestroyBarricade();
              }
              GameSceneManager.instance.activeBarricadeList.Add(barricade);
            }
            else
            {
              playerController.OnInteractUnable.Invoke();
              return;
            }
          }
          else
          {
            playerController.OnInteractUnable.Invoke();
            return;
          }
        }
        else
        {
          playerController.OnInteractUnable.Invoke();
          return;
        }
      }
      else
      {
        playerController.OnInteractUnable.Invoke();
        return;
      }
    }
    else
    {
      playerController.OnInteractUnable.Invoke();
      return;
    }
  }
  
  /// <summary>
  /// Scans the prefab array from the last index down and returns the first prefab whose size fits:
  /// upward rays of that length from both ground points must hit nothing solid. If none fits, for
  /// example under a low ceiling, it returns null with index -1.
  /// </summary>
  private GameObject GetAvailableBarricadePrefab(
    RaycastHit bottomFarHit,
    RaycastHit bottomNearHit,
    out int index)
  {
    for (int i = GameSceneManager.instance.barricadePrefabs.Length - 1; i >= 0; i--)
    {
      GameObject prefab = GameSceneManager.instance.barricadePrefabs[i];
      float colliderSize = prefab.GetComponent<Barricade>().size;

      bool topHitPointBlockedFar = Physics.Raycast(
        bottomFarHit.point, Vector3.up,
        out RaycastHit topHitFar, colliderSize,
        ~LayerMask.GetMask(LayerHelper.MagicalForm, LayerHelper.Camera),
        QueryTriggerInteraction.Ignore);
      bool topHitPointBlockedNear = Physics.Raycast(
        bottomNearHit.point, Vector3.up,
        out RaycastHit topHitNear, colliderSize,
        ~LayerMask.GetMask(LayerHelper.MagicalForm, LayerHelper.Camera),
        QueryTriggerInteraction.Ignore);

      if (!topHitPointBlockedFar && !topHitPointBlockedNear)
      {
        index = i;
        return prefab;
      }
    }

    index = -1;
    return null;
  }

  private void Update()
  {
    
  }

  public void DestroyAllBarricades()
  {
    // Calls DestroyBarricade on each listed barricade, last to first; going backward keeps the
    // loop valid if that call removes its own entry from this list.
    for (int i = GameSceneManager.instance.activeBarricadeList.Count - 1; i >= 0; i--)
    {
      GameSceneManager.instance.activeBarricadeList[i].GetComponent<Barricade>().DestroyBarricade();
    }
  }
}
