/*
 * An animator state behaviour with no overrides, so it adds nothing to the state it is attached
 * to.
 */
using UnityEngine;

public class InteractionCompleteHandler : StateMachineBehaviour
{
  
}
