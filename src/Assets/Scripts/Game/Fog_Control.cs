using UnityEngine;

public class Fog_Control : MonoBehaviour
{
  /// <summary>
  /// Disabling the GameObject also stops every component on it, including this one, so it must be
  /// re-enabled from outside.
  /// </summary>
  public void  EnableFog(bool on = true)
  {
    // fog of war - simple disabling gameObject..
    gameObject.SetActive(on);
  }
}
