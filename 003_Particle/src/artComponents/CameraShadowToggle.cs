/*
 * Turns the capture camera's CameraOccluding flag on while this component is enabled and off when
 * it is disabled.
 */
using UnityEngine;
using Sollarex.VxLit;

public class CameraShadowToggle : MonoBehaviour
{
    public VxLitRendererV4 captureCam;

    private void OnEnable()
    {
        captureCam.CameraOccluding = true;
    }

    private void OnDisable()
    {
        captureCam.CameraOccluding = false;
    }
}
