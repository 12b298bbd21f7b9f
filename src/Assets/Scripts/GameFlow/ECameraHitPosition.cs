// 45-degree sector 0..7 around the camera, clockwise from its view direction (CCameraManager.GetCameraHit)
public enum ECameraHitPosition
{
    TOP = 0
}
