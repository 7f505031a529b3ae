/*
 * Assigns SpriteMaterial to every SpriteRenderer under this object, inactive children included,
 * whenever ApplyMaterial is called.
 */
using UnityEngine;

namespace Spriter2Unity.Runtime
{
    public class SpriterEntity : MonoBehaviour
    {
        public Material SpriteMaterial;

        public void ApplyMaterial()
        {
            SpriteRenderer[] childRenderers = gameObject.GetComponentsInChildren<SpriteRenderer>(true);
            foreach (SpriteRenderer child in childRenderers)
            {
                child.material = SpriteMaterial;
            }
        }
    }
}
