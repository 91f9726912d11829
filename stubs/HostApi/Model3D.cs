// Stands in for the CAD host's 3D objects: workplanes, profiles, extrusions, sews, materials and
// fragments with their transformations, product-structure rows and 3D nodes.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TFlex.Model.Model2D;
using TFlex.Model.Model3D.Geometry;

namespace TFlex.Model.Model3D
{
    public abstract class WorkSurface : ModelObject
    {
        protected WorkSurface(Document document) : base(document)
        {
        }
    }

    public class WorkplaneGeometry
    {
        public Plane Plane { get; internal set; }
    }

    public abstract class Workplane : WorkSurface
    {
        private Page m_page;

        protected Workplane(Document document) : base(document)
        {
        }

        /// <summary>
        /// A workplane is known by its page's name once that page is named.
        /// </summary>
        public override string Name
        {
            get { return Page.Name ?? base.Name; }
            set { base.Name = value; }
        }

        public Page Page
        {
            get { return m_page ?? (m_page = new Page(Document)); }
            set { m_page = value; }
        }

        public Layer Layer { get; set; }
        public Parameter Color { get; set; }

        public WorkplaneGeometry Geometry
        {
            get { return new WorkplaneGeometry { Plane = new Plane(this) }; }
        }
    }

    public class StandardWorkplane : Workplane
    {
        public enum StandardType
        {
            XOY
        }

        public StandardWorkplane(Document document, StandardType type) : base(document)
        {
            Type = type;
        }

        public StandardType Type { get; private set; }
        public Parameter AddOffset { get; set; }
    }

    public class ParallelPlaneWorkplane : Workplane
    {
        public ParallelPlaneWorkplane(Document document) : base(document)
        {
            Transformations = new TransformationGroupContainer();
        }

        public Plane BasePlane { get; set; }
        public Parameter Offset { get; set; }
        public TransformationGroupContainer Transformations { get; private set; }
    }

    public class ProfileGeometry
    {
        public ModelContour SheetContour { get; internal set; }
        public ModelContour WireContour { get; internal set; }
    }

    public abstract class Profile : ModelObject
    {
        protected Profile(Document document) : base(document)
        {
            VisibleInScene = true;
        }

        public WorkSurface WorkSurface { get; set; }
        public Layer Layer { get; set; }
        public Parameter Color { get; set; }
        public double Transparency { get; set; }
        public bool VisibleInScene { get; set; }

        /// <summary>
        /// The profile's contour.
        /// </summary>
        public ProfileGeometry Geometry
        {
            get { return new ProfileGeometry { SheetContour = new ModelContour(this), WireContour = new ModelContour(this) }; }
        }
    }

    public class SketchProfile : Profile
    {
        public SketchProfile(Document document) : base(document)
        {
        }
    }

    public class TextProfile : Profile
    {
        public TextProfile(Document document) : base(document)
        {
        }

        public LineText Text { get; set; }
    }

    public class Material
    {
        public string Name { get; private set; }

        public static Material GetFromLibrary(Document document, string name)
        {
            return new Material { Name = name };
        }

        public override string ToString()
        {
            return "\"" + Name + "\"";
        }
    }

    public class ThickenExtrusion : ModelObject
    {
        public ThickenExtrusion(Document document) : base(document)
        {
            Profile = new List<ModelContour>();
        }

        public List<ModelContour> Profile { get; private set; }
        public double ForwardLength { get; set; }
        public bool Reverse { get; set; }
        public Material Material { get; set; }
        public Layer Layer { get; set; }
        public Parameter Color { get; set; }
        public double Transparency { get; set; }
    }

    public class Sew : ModelObject
    {
        public Sew(Document document) : base(document)
        {
            Sheets = new List<ModelContour>();
        }

        public List<ModelContour> Sheets { get; private set; }
        public Material Material { get; set; }
    }

    public enum TransformationCoordinate
    {
        X,
        Y,
        Z
    }

    public class AffineTransformation
    {
        private readonly double[][] m_rows = Enumerable.Range(0, 4)
            .Select(r => Enumerable.Range(0, 4).Select(c => r == c ? 1.0 : 0.0).ToArray()).ToArray();

        public double[] this[int row]
        {
            get { return m_rows[row]; }
        }

        public override string ToString()
        {
            return ModelObject.Format(m_rows);
        }
    }

    public class TransformationGroup
    {
        internal readonly List<KeyValuePair<TransformationCoordinate, double>> Moves = new List<KeyValuePair<TransformationCoordinate, double>>();
        private readonly List<string> m_steps = new List<string>();

        public void AddMoveTransf(TransformationCoordinate coordinate, double value)
        {
            Moves.Add(new KeyValuePair<TransformationCoordinate, double>(coordinate, value));
            m_steps.Add("move " + coordinate + " " + ModelObject.Format(value));
        }

        /// <summary>
        /// Rotations and maps are only recorded as text in this stub: GetNodes3D sums the moves
        /// alone, so they never change a node's position, whereas the host applies the whole
        /// transformation.
        /// </summary>
        public void AddRotateTransf(TransformationCoordinate coordinate, double angle)
        {
            m_steps.Add("turn " + coordinate + " " + ModelObject.Format(angle));
        }

        public void AddMap(AffineTransformation map)
        {
            m_steps.Add("map " + map);
        }

        public override string ToString()
        {
            return "{" + string.Join("; ", m_steps) + "}";
        }
    }

    public class TransformationGroupContainer : List<TransformationGroup>
    {
        public TransformationGroup AddBaseTransfGroup()
        {
            var group = new TransformationGroup();
            Add(group);
            return group;
        }

        public void DeleteAllBaseTransfGroups()
        {
            Clear();
        }
    }

    public enum IncludeInBom
    {
        None,
        SelfAndChildren
    }

    public class FragmentVariableValue
    {
        internal FragmentVariableValue(string name, double value)
        {
            Name = name;
            RealValue = new Parameter(value);
        }

        public string Name { get; private set; }
        public Parameter RealValue { get; private set; }
        public string TextValue { get; set; }
    }

    /// <summary>
    /// A document that SaveAs wrote, inserted into this one.
    /// </summary>
    public class Fragment3D : ModelObject
    {
        private readonly List<FragmentVariableValue> m_variables;

        public Fragment3D(string path, Document document) : base(document)
        {
            FilePath = path;
            Transformations = new TransformationGroupContainer();
            try
            {
                m_variables = Variable.ReadExternal(Application.LibraryConfigurations.Resolve(path)).ToList();
            }
            catch
            {
                // A document that can't be read is not inserted.
                document.Objects.Remove(this);
                throw;
            }
        }

        public string FilePath { get; private set; }
        public string Configuration { get; set; }
        public IncludeInBom IncludeInNewBom { get; set; }
        public TransformationGroupContainer Transformations { get; private set; }
        public string FixedBy { get; private set; }

        public string SourceLCSName
        {
            get { return Path.GetFileNameWithoutExtension(Application.LibraryConfigurations.Resolve(FilePath)) + " LCS"; }
        }

        public IEnumerable<FragmentVariableValue> GetVariables()
        {
            return m_variables;
        }

        /// <summary>
        /// The target is ignored and only the coordinate-system name is kept, so the fragment is
        /// not moved here, unlike the host, which places the fragment on the target.
        /// </summary>
        public void FixByFragmentLCS(string lcsName, object target)
        {
            FixedBy = lcsName;
        }

        public static Fragment3D FindAssociatedFragment(Fragment fragment)
        {
            return fragment.Fragment3D;
        }
    }

    public abstract class Node3D
    {
    }

    public class ReferenceNode3DGeometry
    {
        public Point3D Point { get; internal set; }
    }

    public class ReferenceNode3D : Node3D
    {
        public Fragment3D Owner { get; internal set; }
        public ReferenceNode3DGeometry Geometry { get; internal set; }
    }

    public static class Document3D
    {
        /// <summary>
        /// One node for each fragment, where its moves (in millimetres) put it, in metres.
        /// </summary>
        public static IEnumerable<Node3D> GetNodes3D(Document document)
        {
            return document.Objects.OfType<Fragment3D>().Select(f => new ReferenceNode3D
            {
                Owner = f,
                Geometry = new ReferenceNode3DGeometry
                {
                    Point = new Point3D(Sum(f, TransformationCoordinate.X), Sum(f, TransformationCoordinate.Y), Sum(f, TransformationCoordinate.Z))
                }
            }).ToList();
        }

        private static double Sum(Fragment3D fragment, TransformationCoordinate coordinate)
        {
            return fragment.Transformations.SelectMany(g => g.Moves).Where(m => m.Key == coordinate).Sum(m => m.Value) / 1000.0;
        }
    }
}

namespace TFlex.Model.Model3D.Geometry
{
    public class ModelContour
    {
        internal ModelContour(ModelObject owner)
        {
            Owner = owner;
        }

        internal ModelObject Owner { get; private set; }

        public override string ToString()
        {
            return "contour of " + ModelObject.Format(Owner);
        }
    }

    public class Plane
    {
        internal Plane(Workplane workplane)
        {
            Workplane = workplane;
        }

        internal Workplane Workplane { get; private set; }

        public override string ToString()
        {
            return "plane of " + ModelObject.Format(Workplane);
        }
    }

    public class Point3D
    {
        internal Point3D(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }
    }
}
