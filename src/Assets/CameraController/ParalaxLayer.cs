/*
 * Scrolls a background layer opposite the camera offset, scaled by strength and adjusted for
 * screen aspect relative to about 16:9.
 */
using UnityEngine;

public class ParalaxLayer : MonoBehaviour
{
    public float strength = .25f;
    public Vector3 startPosition;
    [SerializeField] private bool invertInWide;
    [SerializeField] private bool allowVerticalMovement = true;
    [SerializeField] private CameraSettings cameraSettings;
    [SerializeField] private CameraController cameraController;

    void Start()
    {
        cameraController = CameraController.Instance;
    }

    private void LateUpdate()
    {
        if (!cameraSettings || !cameraController) return;

        Vector3 moveTo;
        // Example with strength 0.25: at 1.7776 aspect the factor is 0.25; at 2.37 it is about
        // 0.40, or about 0.10 with invertInWide.
        if(cameraController.isWide && invertInWide)
            moveTo = cameraController.Position * (strength + (strength * (1.777603f - cameraController.Camera.aspect)));
        else
            moveTo = cameraController.Position * (strength + (strength * (cameraController.Camera.aspect - 1.777603f)));
        
        if(!allowVerticalMovement)
            moveTo.y = 0;
        
        // Rotating by the camera rig's rotation moves the layer along the camera's own axes.
        transform.position = startPosition + (cameraController.transform.rotation * -moveTo);
    }

    private void OnValidate()
    {
        // Captures startPosition only while no settings reference is assigned, so later moves in
        // the editor keep the first captured position.
        if(cameraSettings == null)
        {
            startPosition = transform.position;
            cameraSettings = FindObjectOfType<CameraSettings>();
        }
    }
}
