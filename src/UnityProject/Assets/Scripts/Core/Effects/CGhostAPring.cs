using UnityEngine;


/// <summary>
/// Controls the rotation of the ap ring, so it points always to the camera.
/// </summary>
public class CGhostAPring : MonoBehaviour {

    private Transform m_CameraTransform;
    private Transform m_Transform;


    // Private methods

    private void Start() {
        m_Transform      = transform;
        m_CameraTransform       = CCameraManager.GetStrategyCamera().GetCameraComponent().transform;
    }


    private void LateUpdate() 
    {
        // Only the camera's yaw is copied, so the ring turns with the camera but stays level.
        m_Transform.rotation = Quaternion.Euler( 0, m_CameraTransform.rotation.eulerAngles.y, 0);
    }}
