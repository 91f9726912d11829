/*
 * Reads the sample board and library texts through IDFTranslator section by section and checks
 * each parsed structure, then parses a panel text built inline. Each Get method returns whether
 * its section was read and hands out the result through an out parameter. Most of them take the
 * header read first. After SetLibrary, reading moves to the library text, so a second header read
 * describes the library.
 */
using System.IO;
using Xunit;

namespace BRDExporter.Tests
{
    public class TranslatorTests
    {
        [Fact]
        public void ReadsTheBoardAndItsLibrary()
        {
            string folder = Env.Data("board.emn", "board.emp");
            var translator = new IDFTranslator(File.ReadAllText(Path.Combine(folder, "board.emn")), File.ReadAllText(Path.Combine(folder, "board.emp")));

            Assert.True(translator.GetHeader(out IDFHeader header));
            Assert.Equal(FileTypes.BOARD_FILE, header.FileType);
            Assert.Equal(3.0, header.IDFVersion);
            Assert.Equal("TestBoard", header.Name);
            Assert.Equal(UnitsDefenition.Millimeters, header.Units);

            Assert.True(translator.GetOutline(header, out IDFBoardOutline outline));
            Assert.Equal(1.6, outline.Thickness);
            Assert.Equal(7, outline.Nodes.Length);
            // The last outline node is the cut-out point: loop 1 at (55, 30) with 360°. LoopLabel
            // is widened to double so the whole node fits one double array.
            Assert.Equal(new[] { 1.0, 55.0, 30.0, 360.0 }, new[] { outline.Nodes[6].LoopLabel, outline.Nodes[6].x, outline.Nodes[6].y, outline.Nodes[6].IncludeAngle });

            Assert.True(translator.GetRouteOutline(header, out IDFRouteOutline route));
            Assert.Equal(ElementOwner.Electrical, route.Owner);
            Assert.Equal(Placement.TOP, route.RoutePlacement);
            Assert.Equal(4, route.Nodes.Length);

            Assert.True(translator.GetPlaceKeepout(header, out IDFPlaceKeepout keepout));
            Assert.Equal(ElementOwner.Mechanical, keepout.Owner);
            Assert.Equal(Placement.BOTTOM, keepout.Placement);
            Assert.Equal(3.0, keepout.Thickness);

            Assert.True(translator.GetDrilledHoles(header, out IDFDrilledHoles holes));
            // The hole types come in the order the file lists them.
            Assert.Equal(new[] { HoleType.Mounting, HoleType.Pin, HoleType.Pin, HoleType.Via }, System.Array.ConvertAll(holes.Nodes, h => h.HoleType));
            Assert.Equal("R1", holes.Nodes[1].ReferenceAssociatedPart);
            Assert.Equal(0.8, holes.Nodes[1].Diameter);

            Assert.True(translator.GetPlacement(header, out IDFPlacement placement));
            IDFPlacementNode u1 = placement.Nodes[1];
            // Boxed values compare by their own type, so coordinates and the angle must be double
            // literals and side and status must be enum values.
            Assert.Equal(new object[] { "SOIC8", "LM358_D", "U1", 60.0, 25.0, 90.0, BoardSide.Bottom, PlacementStatus.Placed },
                new object[] { u1.PackageName, u1.PartNumber, u1.UserReference, u1.x, u1.y, u1.RotationAngle, u1.BoardSide, u1.PlacementStatus });

            Assert.True(translator.SetLibrary());
            // A library header has no name and units line, so it reads as incomplete.
            Assert.False(translator.GetHeader(out IDFHeader libraryHeader));
            Assert.Equal(FileTypes.LIBRARY_FILE, libraryHeader.FileType);
            // The incomplete library header is still accepted for reading the electrical section.
            Assert.True(translator.GetElectrical(libraryHeader, out IDFElectrical electrical));
            Assert.True(electrical.FindNode("LM358_D", out IDFElectricalNode soic));
            // Height is compared as the double 1.75 and the node count as the int 5, matching the
            // types of the boxed properties.
            Assert.Equal(new object[] { "SOIC8", UnitsDefenition.Millimeters, 1.75, 5 }, new object[] { soic.GeometryName, soic.Units, soic.Height, soic.Nodes.Length });
        }

        [Fact]
        public void PanelOutlineEndsAtItsOwnTag()
        {
            // Only a board text is given, with null for the library, since only the header and
            // outline are read.
            var translator = new IDFTranslator(
                ".HEADER\nPANEL_FILE 3.0 \"Sample ECAD\" 2026/01/05.10:00:00 1\n\"Panel\" MM\n.END_HEADER\n" +
                ".PANEL_OUTLINE MCAD\n2.0\n0 0.0 0.0 0.0\n0 200.0 0.0 0.0\n0 200.0 100.0 0.0\n0 0.0 0.0 0.0\n.END_PANEL_OUTLINE\n", null);

            // The outline is read from .PANEL_OUTLINE to .END_PANEL_OUTLINE: MCAD becomes the
            // owner, 2.0 the thickness, and the four node lines the nodes.
            Assert.True(translator.GetHeader(out IDFHeader header));
            Assert.True(translator.GetOutline(header, out IDFBoardOutline outline));
            Assert.Equal(ElementOwner.Mechanical, outline.Owner);
            Assert.Equal(2.0, outline.Thickness);
            Assert.Equal(4, outline.Nodes.Length);
        }
    }
}
