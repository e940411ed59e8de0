// Stand-in for the Standard Assets bloom image effect (UnityStandardAssets.ImageEffects): a camera
// component with its enabled flag and intensity. Nothing is drawn.
namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : UnityEngine.MonoBehaviour
    {
        public float intensity = 0.75f;
    }
}
