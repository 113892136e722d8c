using UnityEngine;
using Xunit;

public class MainMenuTests
{
    [Fact]
    public void CloudsScrollLeftAndWrap()
    {
        App.Start();
        Transform cloud = App.Find("cloud1").transform;
        float x = cloud.position.x;
        App.Run("frames 10");
        Assert.True(cloud.position.x < x);
        cloud.position = new Vector3(-10.99f, cloud.position.y, cloud.position.z);
        App.Run("frames 2");
        Assert.True(cloud.position.x > 10.5f);
    }
}
