// Stand-in for the OLAP pivot-grid framework's core (Infragistics.Olap): its composition container
// and MDX model, only as far as the Oracle provider calls them. It talks to no server.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Infragistics.Olap.Data;

namespace Infragistics.Olap
{
    public interface IConnectionSettings { }

    public interface IOlapViewModel { }

    public interface IFilterViewModel { }

    public interface IMeasureViewModel { }

    public class OlapComposition
    {
        private readonly Dictionary<Type, Type[]> _parts = new Dictionary<Type, Type[]>();

        public void AddOlapPart<T>(params Type[] interfaceTypes)
        {
            this._parts[typeof(T)] = interfaceTypes;
        }

        internal object Build(Type wantedType, object[] args)
        {
            var arg = args.FirstOrDefault(wantedType.IsInstanceOfType);
            if (arg != null)
            {
                return arg;
            }

            var part = this._parts.Keys.FirstOrDefault(wantedType.IsAssignableFrom);
            if (part == null)
            {
                throw new InvalidOperationException("No part is composed for " + wantedType.Name + ".");
            }

            var parameterTypes = this._parts[part];
            return part.GetConstructor(parameterTypes).Invoke(parameterTypes.Select(t => this.Build(t, args)).ToArray());
        }
    }

    public class OlapContainer<T>
    {
        private readonly Dictionary<Type, OlapComposition> _compositions = new Dictionary<Type, OlapComposition>();

        public static OlapContainer<T> Instance { get; } = new OlapContainer<T>();

        public void Register(Type key, OlapComposition composition)
        {
            this._compositions[key] = composition;
        }

        public T Resolve(params object[] args)
        {
            var key = args.FirstOrDefault(a => a != null && this._compositions.ContainsKey(a.GetType()));
            if (key == null)
            {
                throw new InvalidOperationException("No composition of " + typeof(T).Name + " is registered for these arguments.");
            }

            return (T)this._compositions[key.GetType()].Build(typeof(T), args);
        }
    }

    public interface IMdxElement
    {
        string MdxExpression { get; }
    }

    public interface IMdxCollectionElement : IMdxElement
    {
        IList<IMdxElement> CollectionElements { get; }
    }

    public abstract class MdxElement : IMdxElement
    {
        protected MdxElement(string sourceItemExpression)
        {
            this.SourceItemExpression = sourceItemExpression;
        }

        public string SourceItemExpression { get; }

        public abstract string MdxExpression { get; }
    }

    public class MdxSingleElement : MdxElement
    {
        public MdxSingleElement(string elementUniqueName, string sourceItemExpression, int memberDepth)
            : base(sourceItemExpression)
        {
            this.ElementUniqueName = elementUniqueName;
            this.MemberDepth = memberDepth;
        }

        public string ElementUniqueName { get; }

        public int MemberDepth { get; }

        public override string MdxExpression => this.ElementUniqueName;
    }

    public class MdxDimensionMember : MdxSingleElement
    {
        public MdxDimensionMember(string elementUniqueName, string parentHierarchyUniqueName, int memberDepth, MdxDimensionMember parent)
            : base(elementUniqueName, parentHierarchyUniqueName, memberDepth)
        {
            this.Parent = parent;
        }

        public string ParentHierarchyUniqueName => this.SourceItemExpression;

        public MdxDimensionMember Parent { get; }
    }

    public class MdxChildrenCollectionElement : MdxDimensionMember
    {
        public MdxChildrenCollectionElement(string elementUniqueName, string parentHierarchyUniqueName, int memberDepth, MdxDimensionMember parent)
            : base(elementUniqueName, parentHierarchyUniqueName, memberDepth, parent)
        {
        }

        public override string MdxExpression => this.ElementUniqueName + ".Children";
    }

    public class MdxElementCollectionElement : MdxElement, IMdxCollectionElement
    {
        public MdxElementCollectionElement()
            : base(null)
        {
        }

        public IList<IMdxElement> CollectionElements { get; } = new List<IMdxElement>();

        public string[] WrapExpressionWithBrackets { get; set; } = { "{", "}" };

        public override string MdxExpression =>
            this.WrapExpressionWithBrackets[0] + string.Join(", ", this.CollectionElements.Select(e => e.MdxExpression)) + this.WrapExpressionWithBrackets[1];

        public void AddElement(IMdxElement element)
        {
            this.CollectionElements.Add(element);
        }
    }

    public class MdxSet
    {
        private readonly List<IMdxElement> _elements = new List<IMdxElement>();

        public string MdxExpression
        {
            get
            {
                var stringBuilder = new StringBuilder("{");
                for (int i = 0; i < this._elements.Count; i++)
                {
                    if (i > 0)
                    {
                        stringBuilder.Append(", ");
                    }
                    this.AddElementExpression(stringBuilder, this._elements[i]);
                }
                return stringBuilder.Append("}").ToString();
            }
        }

        public void AddElement(IMdxElement element)
        {
            this._elements.Add(element);
        }

        public IEnumerable<IMdxElement> GetMdxElements()
        {
            return this._elements;
        }

        protected virtual void AddElementExpression(StringBuilder stringBuilder, IMdxElement mdxElement)
        {
            stringBuilder.Append(mdxElement.MdxExpression);
        }
    }

    public interface IMdxAxis
    {
        int AxisIndex { get; set; }

        string MdxExpression { get; }

        IEnumerable<MdxSet> GetMdxSets();

        void RebuildExpression();
    }

    public class MdxAxis : IMdxAxis
    {
        private readonly List<MdxSet> _sets = new List<MdxSet>();
        private int _axisIndex;
        private string _expression;

        public MdxAxis(int axisIndex, MdxSettings mdxSettings)
        {
            this._axisIndex = axisIndex;
            this.MdxSettings = mdxSettings;
        }

        public MdxSettings MdxSettings { get; }

        public int AxisIndex
        {
            get { return this._axisIndex; }
            set { this._axisIndex = value; this._expression = null; }
        }

        public string MdxExpression => this._expression ?? (this._expression = this.BuildExpression());

        public void AddSet(MdxSet set)
        {
            this._sets.Add(set);
            this._expression = null;
        }

        public IEnumerable<MdxSet> GetMdxSets()
        {
            return this._sets;
        }

        public void RebuildExpression()
        {
            this._expression = this.BuildExpression();
        }

        private string BuildExpression()
        {
            var properties = this.AxisIndex == 0 ? this.MdxSettings.DimensionPropertiesOnColumns : this.MdxSettings.DimensionPropertiesOnRows;
            var expression = string.Join(" * ", this._sets.Select(s => s.MdxExpression));
            if (properties.Count > 0)
            {
                expression += " DIMENSION PROPERTIES " + string.Join(", ", properties);
            }
            return expression + " ON " + this.AxisIndex;
        }
    }

    public interface IAxisFilterElement
    {
        IList<IMdxElement> FilterCollection { get; }

        IList<IMdxElement> SingleFilterElements { get; }
    }

    public class AxisFilterElement : IAxisFilterElement
    {
        public IList<IMdxElement> FilterCollection { get; } = new List<IMdxElement>();

        public IList<IMdxElement> SingleFilterElements { get; } = new List<IMdxElement>();
    }
}
