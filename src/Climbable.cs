using UnityEngine;

public class Climbable : MonoBehaviour
{
  public bool FacingLeft;

  /// <summary>
  /// Sets the climb target on the active controller whatever collider entered, player or magical
  /// form.
  /// </summary>
  protected void OnTriggerEnter(Collider col)
  {
    //Check to see if player/turbo is colliding with us
    if (col.CompareTag(TagHelper.Player) || col.CompareTag(TagHelper.MagicalForm))
    {
      //Attach the player to us
      GameSceneManager.instance.GetActivePlayerController().ClimbTarget = transform;
    }
  }

  protected void OnTriggerExit(Collider col)
  {
    //Check to see if player/turbo is colliding with us
    if (col.CompareTag(TagHelper.Player) || col.CompareTag(TagHelper.MagicalForm))
    {
      GameSceneManager.instance.GetActivePlayerController().ClimbTarget = null;
    }
  }

  private void OnTriggerStay(Collider col)
  {
  }
}
