using UnityEngine;

public class ModelContext1 : MonoBehaviour {

// Use this for initialization

  void Start () {
  }


  /// <summary>
  /// Reassigns particle shaders by their own names to re-link them to the built-in Particles
  /// shaders. Only the two named shaders are touched. Each change is logged, and errors are logged
  /// and swallowed.
  /// </summary>
  private void splashFix() {

      try { 
            var componentsInChildren5 = transform.GetComponentsInChildren<ParticleRenderer>();

            foreach (var particleRenderer in componentsInChildren5) {
                var sharedMaterial2 = particleRenderer.sharedMaterial;

                  if (sharedMaterial2 != null && sharedMaterial2.shader != null)
                  {
                      if (sharedMaterial2.shader.name == "Particles/Alpha Blended")
                      {
                          sharedMaterial2.shader = Shader.Find("Particles/Alpha Blended");
                          Debug.Log("game object=" + particleRenderer.gameObject.name + " mat=" +
                              sharedMaterial2.name + " shader=" + sharedMaterial2.shader.name + " fixed");
                      }
                      if (sharedMaterial2.shader.name == "Particles/Additive")
                      {
                          sharedMaterial2.shader = Shader.Find("Particles/Additive");
                          Debug.Log("game object=" + particleRenderer.gameObject.name + " mat=" +
                              sharedMaterial2.name + " shader=" + sharedMaterial2.shader.name + " fixed");
                      }
                  }
            }
          } catch (System.Exception e)
          {
                  Debug.Log(e.Message);
          }


  }


}
