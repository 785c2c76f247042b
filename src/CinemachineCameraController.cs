using UnityEngine;

/// <summary>
/// Zooms the follow camera in for a boss fight: SetOrthographicSize(1) narrows the view by one
/// step and SetOrthographicSize(-1) undoes it.
/// </summary>
public class CinemachineCameraController : SingletonMonoBehaviour<CinemachineCameraController>
{
    public Camera TargetCamera;
    public float OrthographicSizeStep = 1f;

    public void SetOrthographicSize(int steps)
    {
        Camera targetCamera = TargetCamera != null ? TargetCamera : Camera.main;
        if (targetCamera != null)
        {
            targetCamera.orthographicSize -= steps * OrthographicSizeStep;
        }
    }
}
