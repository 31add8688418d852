/*
 * When its owner finishes blinking after death, it clears the owner and asks the manager to
 * release this mustache.
 */
using UnityEngine;

public class MustacheReleaser : MonoBehaviour {

  //
  // PoolObject
  //

  public GameObject owner;

  protected void DeadCharacterFinishedBlinking(GameObject deadCharacter) {
    if (deadCharacter == owner) {
      owner = null;
      MustacheManager.Instance.SendMessage("OnMustacheReleased", gameObject);
    }
  }
}
