/*
 * Holds a shader refresh for the particle renderers under this object; Start does nothing.
 */
using UnityEngine;

public class ModelContext1 : MonoBehaviour {

// Use this for initialization

  void Start () {
  }


  private void splashFix() {

      try { 
            // Only materials whose shader is named Particles/Alpha Blended or Particles/Additive
            // are bound again through Shader.Find to the same name; sharedMaterial is the shared
            // asset, so other renderers using it change too. Each fix is logged, and an exception
            // logs its message and ends the loop.
            var particleRenderers = transform.GetComponentsInChildren<ParticleRenderer>();

            foreach (var particleRenderer in particleRenderers) {
                var sharedMaterial = particleRenderer.sharedMaterial;

                  if (sharedMaterial != null && sharedMaterial.shader != null)
                  {
                      if (sharedMaterial.shader.name == "Particles/Alpha Blended")
                      {
                          sharedMaterial.shader = Shader.Find("Particles/Alpha Blended");
                          Debug.Log("game object=" + particleRenderer.gameObject.name + " mat=" +
                              sharedMaterial.name + " shader=" + sharedMaterial.shader.name + " fixed");
                      }
                      if (sharedMaterial.shader.name == "Particles/Additive")
                      {
                          sharedMaterial.shader = Shader.Find("Particles/Additive");
                          Debug.Log("game object=" + particleRenderer.gameObject.name + " mat=" +
                              sharedMaterial.name + " shader=" + sharedMaterial.shader.name + " fixed");
                      }
                  }
            }
          } catch (System.Exception e)
          {
                  Debug.Log(e.Message);
          }


  }


}
