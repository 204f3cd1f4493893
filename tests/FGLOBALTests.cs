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

    [Fact]
    public void GeometryOfPointsAndLines()
    {
        var o = Tuple.Create(0.0, 0.0);
        Assert.Equal(5, GEOMCALC.GetDistanceBetweenPoints(o, Tuple.Create(3.0, 4.0)), 9);
        Assert.Equal(90, GEOMCALC.GetTriangleAngleAtPoint2(Tuple.Create(1.0, 0.0), o, Tuple.Create(0.0, 2.0)), 9);
        Assert.Equal(180, GEOMCALC.GetTriangleAngleAtPoint2(Tuple.Create(-1.0, 0.0), o, Tuple.Create(3.0, 0.0)), 9);
        Assert.Equal(Tuple.Create(2.0, 2.0), GEOMCALC.GetPointOnStraightNearestToPoint(Tuple.Create(0.0, 4.0), o, Tuple.Create(1.0, 1.0)));
        var a1 = o;
        var a2 = Tuple.Create(10.0, 0.0);
        Assert.True(GEOMCALC.IsLineBHiddenUnderLineA(a1, a2, Tuple.Create(1.0, 0.5), Tuple.Create(9.0, -0.5), 1));
        // One end beyond the end of A, or farther than the tolerance, is not hidden.
        Assert.False(GEOMCALC.IsLineBHiddenUnderLineA(a1, a2, Tuple.Create(1.0, 0.0), Tuple.Create(12.0, 0.0), 1));
        Assert.False(GEOMCALC.IsLineBHiddenUnderLineA(a1, a2, Tuple.Create(1.0, 0.0), Tuple.Create(9.0, 1.5), 1));
        Assert.True(NumUtils.IsCoorEqual(1.0, 1.001));
        Assert.False(NumUtils.IsCoorEqual(1.0, 1.1));
    }
}
