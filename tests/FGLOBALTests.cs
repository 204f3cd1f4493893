using System;
using FGLOBAL;
using Xunit;

public class FGLOBALTests
{
    [Fact]
    public void RectUnionStartsEmptyAndDistanceIsToNearestCorner()
    {
        var a = new FRECTD(true) { left = 0, right = 10, top = 0, bottom = 5 };
        // An empty seed takes the first rectangle as it is, not stretched to the origin.
        var u = new FRECTD(false).UnionWith(new FRECTD(true) { left = 20, right = 30, top = 20, bottom = 25 });
        Assert.Equal(Tuple.Create(20.0, 30.0, 20.0, 25.0), u.value);
        Assert.Equal(Tuple.Create(0.0, 30.0, 0.0, 25.0), u.UnionWith(a).value);
        Assert.Equal(0, a.GetDistanceToPoint(Tuple.Create(10.0, 5.0)));
        Assert.Equal(5, a.GetDistanceToPoint(Tuple.Create(13.0, 9.0)), 9);
    }
}
