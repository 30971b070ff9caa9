/*
 * Gives the OnAttackAnimFinished animation event a receiver that ignores it.
 */
using UnityEngine;

public class AttackableAnimationEventDoNothing : MonoBehaviour {

  void OnAttackAnimFinished()
  {
    // do nothing.
  }
}
