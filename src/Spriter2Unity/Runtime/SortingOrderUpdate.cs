using UnityEngine;

namespace Spriter2Unity.Runtime
{
    /// <summary>
    /// Runs in the editor too, so sorting changes show without entering play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class SortingOrderUpdate : MonoBehaviour
    {
        /// <summary>
        /// Kept as a float and cast to int each frame, so fractions are truncated.
        /// </summary>
        public float SortingOrder;

        private Renderer cachedRenderer;

        // Use this for initialization
        void Start()
        {
            cachedRenderer = renderer;
            if (!cachedRenderer)
            {
                // Removes this component when there is no renderer; the editor refuses Destroy, so
                // Update checks the renderer too.
                Destroy(this);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (cachedRenderer)
            {
                cachedRenderer.sortingOrder = (int)SortingOrder;
            }
        }
    }
}
