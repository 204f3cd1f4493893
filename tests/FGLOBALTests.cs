using System;
using FGLOBAL;
using Xunit;

public class FGLOBALTests
{
    [Fact]
    public void TraceCurrentGrowsWithWidthAndHalvesOnInnerLayers()
    {
        // 10 mil (25.4 native) of 1 oz copper on an outer layer carries about 1 A at a 10 degree rise.
        double outer = TraceCalculator.GetAmperage(25.4, 1, 0);
        Assert.InRange(outer, 0.8, 1.2);
        Assert.Equal(outer / 2, TraceCalculator.GetAmperage(25.4, 1, 1), 6);
        Assert.True(TraceCalculator.GetAmperage(254, 1, 0) > outer);
    }
}
