using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void ReturningPlayerGetsTheNormalRoadWithFourRamps()
    {
        var scene = Play.Launch(returningPlayer: true);
        Assert.Equal(4, scene.roads.activeJumps.Count);
        Assert.Null(Object.FindObjectOfType<UiFTUEController>());
        Assert.Equal(DepthTextureMode.Depth, scene.camera.depthTextureMode);
        Assert.False(scene.score.gameObject.activeSelf);
    }
}
