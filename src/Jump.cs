/*
 * Pooled jump ramp. Each reuse rolls a target speed in the configured range, places the landing
 * further away for higher targets and adds itself to the spawner's active list. The car removes it
 * from that list when it drives into the jump.
 */
using UnityEngine;

public class Jump : PooledObject
{
    public Transform jumpStartMarker, jumpEndMarker, jumpStartModel, jumpEndModel;
    RoadSpawner roadSpawner;
    public bool jumpTriggered;
    [SerializeField][Range(0f, 1f)] private float minSpeedoRange;
    [Range(0f, 1f)] [SerializeField] private float maxSpeedoRange;
    public float speedoTarget, jumpAngle;
    [SerializeField] private float minJumpDistance, maxJumpDistance;

    //for creating
    public override void OnCreate()
    {
        roadSpawner = GetComponentInParent<RoadSpawner>();
    }

    public override void OnReUse()
    {
        jumpTriggered = false;
        // Range is inclusive for floats; the result sets both the landing distance and the
        // speedometer's perfect zone.
        speedoTarget = Random.Range(minSpeedoRange, maxSpeedoRange);
        // Example: distances 10 to 30 with target 0.25 give a landing 15 units ahead.
        float jumpDist = Mathf.Lerp(minJumpDistance, maxJumpDistance, speedoTarget);
        jumpEndModel.transform.position = transform.position + new Vector3(jumpDist, 0, 0);
        roadSpawner.activeJumps.Add(this);
    }
}
