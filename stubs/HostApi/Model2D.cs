// Stands in for the CAD host's 2D objects: nodes, outlines and texts on a page.
using TFlex.Model;

namespace TFlex.Model.Model2D
{
    public abstract class Object2D : ModelObject
    {
        protected Object2D(Document document) : base(document)
        {
        }

        public Page Page { get; set; }
    }

    public class FreeNode : Object2D
    {
        public FreeNode(Document document) : this(document, 0, 0)
        {
        }

        public FreeNode(Document document, double x, double y) : base(document)
        {
            X = x;
            Y = y;
        }

        public Parameter X { get; set; }
        public Parameter Y { get; set; }
    }

    public class ConstructionOutline : Object2D
    {
        public ConstructionOutline(Document document, FreeNode start, FreeNode end) : base(document)
        {
            Start = start;
            End = end;
        }

        public FreeNode Start { get; private set; }
        public FreeNode End { get; private set; }
    }

    public class CircleOutline : Object2D
    {
        public CircleOutline(Document document, FreeNode center, double radius) : base(document)
        {
            Center = center;
            Radius = radius;
        }

        public FreeNode Center { get; private set; }
        public double Radius { get; private set; }
    }

    public class TwoPointArcOutline : Object2D
    {
        public TwoPointArcOutline(Document document, FreeNode start, FreeNode end, double radius) : base(document)
        {
            Start = start;
            End = end;
            Radius = radius;
        }

        public FreeNode Start { get; private set; }
        public FreeNode End { get; private set; }
        public double Radius { get; private set; }
    }

    public enum TextVerticalAlignment
    {
        Baseline
    }

    public enum TextHorizontalAlignment
    {
        Center
    }

    public class FontStyle
    {
        public double Size { get; set; }
        public string FontName { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }

        public override string ToString()
        {
            return string.Format("\"{0}\" {1}{2}{3}", FontName, ModelObject.Format(Size), Bold ? " bold" : "", Italic ? " italic" : "");
        }
    }

    public class LineText : Object2D
    {
        public LineText(Document document) : base(document)
        {
            FontStyle = new FontStyle();
        }

        public string TextValue { get; set; }
        public FreeNode Node { get; set; }
        public TextVerticalAlignment VerticalAlignment { get; set; }
        public TextHorizontalAlignment HorizontalAlignment { get; set; }
        public double Angle { get; set; }
        public FontStyle FontStyle { get; private set; }
    }
}
