using UnityEngine;

/// <summary>
/// Follows the car on x and pulls back on z with speed and in the air. Everything is eased from
/// the current position, so a world shift that moves camera and car together changes nothing.
/// </summary>
public class CameraController : MonoBehaviour
{
    // Where the camera sits relative to the car when it stands still on the ground.
    [SerializeField] private float xOffset;
    [SerializeField] private float zOffset;
    // Extra distance back at full speed (speed 1), and while the car is in the air.
    [SerializeField] private float speedZOffset;
    [SerializeField] private float jumpZOffset;
    // How far further ahead to look after an overshoot crash, where the wreck was thrown.
    [SerializeField] private float crashedOverXOffset;
    // Share of the remaining distance closed per second.
    [SerializeField] private float smoothing;

    public void UpdateCamera(float carX, float speed, bool inJump, bool crashedOver)
    {
        float targetX = carX + xOffset;
        float targetZ = zOffset - speed * speedZOffset;

        if (inJump)
        {
            targetZ -= jumpZOffset;
        }

        if (crashedOver)
        {
            targetX += crashedOverXOffset;
        }

        // Lerp clamps its step to 1, so a long frame lands on the target rather than past it.
        float t = smoothing * Time.deltaTime;
        Vector3 position = transform.position;
        transform.position = new Vector3(Mathf.Lerp(position.x, targetX, t), position.y, Mathf.Lerp(position.z, targetZ, t));
    }
}
