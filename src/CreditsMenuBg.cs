/*
 * Clicking the credits background moves on to the next page.
 */
using UnityEngine;

public class CreditsMenuBg : MonoBehaviour {
  public CreditsMenuBg() {}

  void OnSortedMouseUpAsButton(){
    transform.parent.GetComponent<CreditsMenu>().ShowNextPage();
  }
}
