using System;
using System.Linq;
using FKERNEL;
using Xunit;

public class LayoutTests
{
    const string Pads = "{type:'pad',name:'P1',at:[10,20],net:'N1'},{type:'pad',name:'P2',at:[40,20],net:'N1'},{type:'pad',name:'P3',at:[15,25],net:'N1'},";
    const string Acute = "{type:'trace',name:'a',from:[10,20],to:[20,20],net:'N1'},{type:'trace',name:'b',from:[20,20],to:[40,20],net:'N1'},{type:'trace',name:'c',from:[20,20],to:[15,25],net:'N1'},";
    // A two-segment stub hanging from the junction (30,32) of the run Q1-Q2.
    const string Stub = "{type:'pad',name:'Q1',at:[10,32],net:'N2'},{type:'pad',name:'Q2',at:[40,32],net:'N2'},{type:'trace',name:'q1',from:[10,32],to:[30,32],net:'N2'},{type:'trace',name:'q2',from:[30,32],to:[40,32],net:'N2'},"
        + "{type:'trace',name:'s1',from:[30,32],to:[30,36],net:'N2'},{type:'trace',name:'s2',from:[30,36],to:[34,36],net:'N2'%S2%},";

    static Board Make(string objects) => Board.Parse("{outline:[[0,0],[50,0],[50,40],[0,40]],objects:[" + objects + "]}");

    static string Names(Board b) => string.Join(",", b.Items.Where(i => i.Type == "trace" && !i.Deleted && i.Layer.IsCopper).Select(i => i.Name));

    [Fact]
    public void ImproveDeletesTheStubAndStraightensTheAcuteJunction()
    {
        using (var board = Make(Pads + Acute + Stub.Replace("%S2%", "")))
        {
            var report = board.Improve();
            Assert.Equal("a,b,c,q1,q2", Names(board));
            Assert.Equal(3, report.Count);
            // The junction moves to the foot of the branch's far end (15,25) on the run P1-P2.
            Assert.Equal("moved junction (20, 20) -> (15, 20)", report[2]);
            var c = board.Find("c", "trace");
            Assert.Equal(Tuple.Create(1500.0, 2000.0), c.At);
            Assert.Equal(Tuple.Create(1500.0, 2500.0), c.To);
            Assert.Equal(Tuple.Create(1500.0, 2000.0), board.Find("a", "trace").To);
            // The improved board is clean: nothing more to do.
            Assert.Empty(board.Improve());
        }
    }

    static CFConnectPoint StartOf(Board board, string trace) => ((CFKernel1DLine)board.Find(trace, "trace").Kernel).GetConnectedPoint();

    [Fact]
    public void HangingChainIsRemovedUpToThePointItHangsFromUnlessATraceMustStay()
    {
        using (var board = Make(Stub.Replace("%S2%", "")))
        {
            // From the junction the walk reaches the free tip and deletes back to the junction.
            Assert.True(board.NewLayoutImprover().TryToRemoveHangingTraces(StartOf(board, "s1"), (CFKernel1DLine)board.Find("s1", "trace").Kernel));
            Assert.Equal("q1,q2", Names(board));
            // A chain ending at a pad is not hanging.
            Assert.False(board.NewLayoutImprover().TryToRemoveHangingTraces(StartOf(board, "q1"), (CFKernel1DLine)board.Find("q1", "trace").Kernel));
            Assert.Equal("q1,q2", Names(board));
        }
        // From a pad (key point) the same way; a locked or router-added tip stays, and so does the chain.
        foreach (var flag in new[] { "", ",locked:true", ",router:true" })
            using (var board = Make(Stub.Replace("%S2%", flag).Replace("to:[30,32],net:'N2'},{type:'trace',name:'q2'", "to:[30,32],net:'N2'},{type:'pad',name:'Q3',at:[30,32],net:'N2'},{type:'trace',name:'q2'")))
            {
                bool removed = board.NewLayoutImprover().TryToRemoveHangingTraces(StartOf(board, "s1"), (CFKernel1DLine)board.Find("s1", "trace").Kernel);
                Assert.Equal(flag == "", removed);
                Assert.Equal(flag == "" ? "q1,q2" : "q1,q2,s1,s2", Names(board));
            }
    }

    [Fact]
    public void AcuteJunctionMoveIsUndoneOnAViolationAndPadJunctionsStay()
    {
        // A pad of another net 0.175 mm from where the branch would go.
        using (var board = Make(Pads + Acute + "{type:'pad',name:'G1',at:[14.2,22.5],diameter:1,net:'GND'}"))
        {
            var report = board.Improve();
            Assert.Single(report);
            Assert.Contains("undone", report[0]);
            Assert.Equal(Tuple.Create(2000.0, 2000.0), board.Find("c", "trace").At);
            Assert.Equal(Tuple.Create(2000.0, 2000.0), board.Find("a", "trace").To);
        }
        // The same junction on a pad is never moved.
        using (var board = Make(Pads + Acute + "{type:'pad',name:'J',at:[20,20],net:'N1'}"))
        {
            Assert.Empty(board.Improve());
            Assert.Equal(Tuple.Create(2000.0, 2000.0), board.Find("c", "trace").At);
        }
    }
}
