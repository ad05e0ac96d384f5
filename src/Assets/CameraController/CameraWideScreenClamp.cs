/*
 * Switches the scene's bounds width between two values by screen aspect and re-clamps the camera.
 */
using UnityEngine;

public class CameraWideScreenClamp : MonoBehaviour
{
    [SerializeField]private float normalSize;
    [SerializeField] private float wideScreenSize;
    
    private void Awake()
    {
        AbstractMessenger<SystemMessages>.AddHandler(SystemMessages.ResolutionChanged, UpdateSize);
        UpdateSize();
    }

    private void OnDestroy()
    {
        AbstractMessenger<SystemMessages>.RemoveHandler(SystemMessages.ResolutionChanged, UpdateSize);
    }

    private void UpdateSize()
    {
        // Expects CameraSettings on the same object; it edits that component's bounds directly,
        // which LateUpdate reads each frame.
        CameraSettings settings = GetComponent<CameraSettings>();
        CameraController cameraController = CameraController.Instance;
        if (cameraController.Camera.aspect > 2f)
            settings.boundsRect.width = wideScreenSize;
        else
            settings.boundsRect.width = normalSize;
        
        // Re-clamps to the new width at once; the default argument also drops any follow target.
        cameraController.Move(Vector3.zero);
    }
}
