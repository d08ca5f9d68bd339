// Stand-in for Sollarex.VxLit.VxLitRendererV4, the Unity-side renderer that captures the scene for the volumetric
// display: nothing is captured here; it keeps the one setting the scripts change.
using UnityEngine;

namespace Sollarex.VxLit
{
    public class VxLitRendererV4 : MonoBehaviour
    {
        // Whether the capture camera lets scene objects occlude (shadow) what lies behind them
        public bool CameraOccluding { get; set; }
    }
}
