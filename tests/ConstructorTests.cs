/*
 * Draws board outlines through TFConstructor and checks the saved text listing line by line.
 * DrawOutline supplies a header with the given units and an outline of thickness 1.6, so each test
 * gives only the nodes. In these nodes loop 0 is the board edge. Loop 1 is a round cut-out, given
 * as its centre followed by a point with a 360° angle.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace BRDExporter.Tests
{
    public class ConstructorTests
    {
        static IDFOutlineNode Node(int label, double x, double y, double angle = 0)
        {
            return new IDFOutlineNode { LoopLabel = label, x = x, y = y, IncludeAngle = angle };
        }

        /// <summary>
        /// Draws the outline on a new page of the host's document and gives the saved listing.
        /// </summary>
        static string[] DrawOutline(UnitsDefenition units, params IDFOutlineNode[] nodes)
        {
            var constructor = new TFConstructor { StatusDialog = new SearchDlg() };
            // A page is created before anything is drawn, and the listing is read back from the
            // file saved afterwards.
            constructor.CreatePage();
            constructor.DrawOutline(new IDFHeader { Units = units }, new IDFBoardOutline { Nodes = nodes, Thickness = 1.6 });
            string file = Path.Combine(Env.Folder(), "outline.grb");
            constructor.SaveAs(file);
            return File.ReadAllLines(file);
        }

        [Fact]
        public void RoundCutOutIsDrawnAsACircle()
        {
            string[] listing = DrawOutline(UnitsDefenition.Millimeters,
                Node(0, 0, 0), Node(0, 100, 0), Node(0, 100, 60), Node(0, 0, 0),
                Node(1, 50, 30), Node(1, 55, 30, 360));

            // Loop 1 runs from the centre (50, 30) to (55, 30) with 360°, so the radius is the
            // distance of 5 between them. The point is also kept as a free node.
            Assert.Contains(listing, l => l.EndsWith("CircleOutline Center=(50; 30) Radius=5 Page=#3"));
            Assert.Contains(listing, l => l.EndsWith("FreeNode X=55 Y=30 Page=#3"));
            // The four nodes of loop 0 close the board edge with three straight segments.
            Assert.Equal(3, listing.Count(l => l.Contains("ConstructionOutline")));
        }

        [Fact]
        public void ArcsInThouAreScaledOnceAndRunFromStartToEnd()
        {
            // A 90° arc over a 1000 thou (25.4 mm) chord has the radius 25.4 / (2 sin 45°); a
            // positive half circle runs from its start to its end as well.
            string[] listing = DrawOutline(UnitsDefenition.Mills,
                Node(0, 0, 0), Node(0, 1000, 0, 90), Node(0, 1000, 1000), Node(0, 0, 1000), Node(0, 0, 0, 180),
                Node(1, 500, 500), Node(1, 600, 500, 360));

            // The 1000 thou chord becomes 25.4, not 1000 or 25.4 scaled twice. The 90° arc is
            // listed with a negative radius, and the 180° one with a positive 25.4 / 2 = 12.7.
            Assert.Contains(listing, l => l.EndsWith("TwoPointArcOutline Start=(0; 0) End=(25.4; 0) Radius=-17.960512 Page=#3"));
            Assert.Contains(listing, l => l.EndsWith("TwoPointArcOutline Start=(0; 25.4) End=(0; 0) Radius=12.7 Page=#3"));
            // The cut-out centre (500, 500) thou gives 12.7 mm, and its 100 thou radius gives 2.54
            // mm.
            Assert.Contains(listing, l => l.EndsWith("CircleOutline Center=(12.7; 12.7) Radius=2.54 Page=#3"));
        }
    }
}
