/*
 * Plays a closing clip on the shared effects source, then quits one second after the clip's
 * length.
 */
using UnityEngine;
using System.Collections;

public class ProtoEnd : MonoBehaviour {
  public AudioClip endClip;

  void Start () {
    Hero.current.MuteEnvironmental(false);
    Hero.current.MasterFade(true);
    GameController.current.Vibrate();

    GameController.current.audioSFX.PlayOneShot(endClip);
    StartCoroutine(DelayApplicationQuit(endClip.length + 1));
  }

  /// <summary>
  /// Polls scaled game time each frame until the delay passes, then quits.
  /// </summary>
  IEnumerator DelayApplicationQuit(float delay = 1){
    float startTime = Time.time;
    while(Time.time - startTime < delay) {
      yield return null;
    }
    Application.Quit();
  }
}
