// Stands in for the CAD host's document model: a Document keeps, in order, what the plug-in
// creates in it, and SaveAs writes them out as a plain-text listing, one line each.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TFlex.Model.Model2D;
using TFlex.Model.Model3D;

namespace TFlex.Model
{
    public class Document
    {
        internal readonly List<ModelObject> Objects = new List<ModelObject>();
        private List<ProductStructure> m_structures = new List<ProductStructure>();

        /// <summary>
        /// These three do nothing in this stub, so every change takes effect at once; the host
        /// collects the changes made between BeginChanges and EndChanges and applies them together.
        /// </summary>
        public void BeginChanges(string name)
        {
        }

        public void EndChanges()
        {
        }

        public void ApplyChanges()
        {
        }

        public IEnumerable<Variable> GetVariables()
        {
            return Objects.OfType<Variable>().ToList();
        }

        public void Regenerate(RegenerateOptions options)
        {
            if (options.UpdateProductStructures)
            {
                m_structures = new List<ProductStructure> { new ProductStructure(
                    Objects.OfType<Fragment3D>().Where(f => f.IncludeInNewBom != IncludeInBom.None)) };
            }
        }

        public IEnumerable<ProductStructure> GetProductStructures()
        {
            return m_structures;
        }

        public void SaveAs(string path)
        {
            var lines = Objects.Select(o => o.ToString()).ToList();
            foreach (RowElement row in m_structures.SelectMany(s => s.GetAllRowElements()))
                lines.AddRange(row.Cells.Select(c => string.Format("ProductStructure {0} {1}={2}",
                    ModelObject.Format(row.SourceFragmentFirstLevel.Fragment3D), c.Key, c.Value.Text)));
            File.WriteAllLines(path, lines);
        }

        public void Close()
        {
            Application.Close(this);
        }
    }

    public class ObjectId
    {
    }

    /// <summary>
    /// What a document holds. Its line in the listing is its number, its type and every property
    /// that has a value.
    /// </summary>
    public abstract class ModelObject
    {
        protected ModelObject(Document document)
        {
            Document = document;
            document.Objects.Add(this);
            Number = document.Objects.Count;
            ObjectId = new ObjectId();
        }

        internal Document Document { get; private set; }
        internal int Number { get; private set; }

        public ObjectId ObjectId { get; private set; }

        public virtual string Name { get; set; }

        public override string ToString()
        {
            var values = GetType().GetProperties()
                .Where(p => p.Name != "ObjectId" && p.Name != "Geometry" && p.GetIndexParameters().Length == 0)
                .Select(p => new { p.Name, Value = p.GetValue(this) })
                .Where(v => v.Value != null && !(v.Value is IList && ((IList)v.Value).Count == 0))
                .Select(v => v.Name + "=" + Format(v.Value));
            return "#" + Number + " " + GetType().Name + " " + string.Join(" ", values);
        }

        internal static string Format(object value)
        {
            if (value is double)
                return ((double)value).ToString("0.######", CultureInfo.InvariantCulture);
            if (value is string)
                return "\"" + value + "\"";
            if (value is FreeNode)
                return "(" + Format(((FreeNode)value).X.Value) + "; " + Format(((FreeNode)value).Y.Value) + ")";
            if (value is ModelObject)
                return "#" + ((ModelObject)value).Number;
            if (value is IEnumerable)
                return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Format)) + "]";
            return value.ToString();
        }
    }

    public class Parameter
    {
        public Parameter(double value)
        {
            Value = value;
        }

        public double Value { get; set; }

        public int IntValue
        {
            get { return (int)Math.Round(Value); }
        }

        public static implicit operator Parameter(double value)
        {
            return new Parameter(value);
        }

        public override string ToString()
        {
            return ModelObject.Format(Value);
        }
    }

    public enum PageType
    {
        Normal,
        Model
    }

    public class Page : ModelObject
    {
        public Page(Document document) : this(document, PageType.Normal)
        {
        }

        public Page(Document document, PageType type) : base(document)
        {
            Type = type;
        }

        public PageType Type { get; private set; }
    }

    public class Layer : ModelObject
    {
        public Layer(Document document) : base(document)
        {
        }

        public Parameter Color { get; set; }
    }

    public class Variable : ModelObject
    {
        public Variable(Document document, string name, double value) : base(document)
        {
            Name = name;
            Value = value;
        }

        public double Value { get; set; }
        public bool External { get; set; }
        public bool Hidden { get; set; }

        /// <summary>
        /// Reads back the external variables from a listing that SaveAs wrote.
        /// </summary>
        internal static IEnumerable<FragmentVariableValue> ReadExternal(string path)
        {
            return File.ReadAllLines(path)
                .Where(l => Regex.IsMatch(l, @"^#\d+ Variable .*External=True"))
                .Select(l => new FragmentVariableValue(Regex.Match(l, @"Name=""([^""]*)""").Groups[1].Value,
                    double.Parse(Regex.Match(l, @"Value=(\S+)").Groups[1].Value, CultureInfo.InvariantCulture)))
                .ToList();
        }
    }

    public class RegenerateOptions
    {
        public bool UpdateProductStructures { get; set; }
    }

    /// <summary>
    /// The 2D side of a fragment, as a product-structure row gives it.
    /// </summary>
    public class Fragment
    {
        internal Fragment(Fragment3D fragment3D)
        {
            Fragment3D = fragment3D;
        }

        internal Fragment3D Fragment3D { get; private set; }
    }

    public class ProductStructure
    {
        private readonly List<RowElement> m_rows;

        internal ProductStructure(IEnumerable<Fragment3D> fragments)
        {
            m_rows = fragments.Select(f => new RowElement(new Fragment(f))).ToList();
        }

        public IEnumerable<RowElement> GetAllRowElements()
        {
            return m_rows;
        }
    }

    public class RowElement
    {
        internal readonly Dictionary<Guid, RowElementCell> Cells = new Dictionary<Guid, RowElementCell>();

        internal RowElement(Fragment fragment)
        {
            SourceFragmentFirstLevel = fragment;
        }

        public Fragment SourceFragmentFirstLevel { get; private set; }

        public RowElementCell GetCell(Guid column)
        {
            RowElementCell cell;
            if (!Cells.TryGetValue(column, out cell))
                Cells[column] = cell = new RowElementCell();
            return cell;
        }
    }

    public class RowElementCell
    {
        public bool IsUserDefined { get; set; }
        public bool IsGenerated { get; set; }
        public string Text { get; set; }
    }
}
