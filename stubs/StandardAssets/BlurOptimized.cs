// Stand-in for the Standard Assets blur image effect: holds its blur size.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        public float blurSize = 3;
    }
}
