/*
 * Writes a set's element expressions, rewriting a children collection when the axis filter keeps
 * only some of that member's children. The first filter that names a child of the expanded member,
 * in the same hierarchy, is used. Its direct children become a nested Union of Ancestors(...)
 * terms, and the element's own expression is intersected with that union. All other elements, and
 * every element when there is no filter, use the base output unchanged.
 */
using System.Linq;
using System.Text;

namespace Infragistics.Olap.Xmla.Oracle
{
    public class MdxOracleSet : MdxSet
    {
        /// <summary>
        /// When null, every element falls back to the base expression.
        /// </summary>
        IAxisFilterElement _axisFilterElement = null;

        public MdxOracleSet(IAxisFilterElement axisFilterElement)
        {
            this._axisFilterElement = axisFilterElement;
        }

        protected override void AddElementExpression(StringBuilder stringBuilder, IMdxElement mdxElement)
        {
            if (this._axisFilterElement == null || !(mdxElement is MdxChildrenCollectionElement))
            {
                base.AddElementExpression(stringBuilder, mdxElement);
                return;
            }

            var mdxCollectionElement = mdxElement as MdxChildrenCollectionElement;
            if (mdxCollectionElement == null)
            {
                base.AddElementExpression(stringBuilder, mdxElement);
                return;
            }

            IMdxCollectionElement childFilter = null;

            //find childFilter
            foreach (var filter in this._axisFilterElement.FilterCollection)
            {
                var collectionItem = (IMdxCollectionElement)filter;
                foreach (MdxElement collectionElement in collectionItem.CollectionElements)
                {
                    var collectionElementAsMdxDimension = collectionElement as MdxDimensionMember;
                    if (collectionElementAsMdxDimension != null)
                    {
                        if (collectionElementAsMdxDimension.ParentHierarchyUniqueName == mdxCollectionElement.ParentHierarchyUniqueName && collectionElementAsMdxDimension.Parent?.ElementUniqueName == mdxCollectionElement.ElementUniqueName)
                        {
                            childFilter = collectionItem;
                            break;
                        }
                    }
                }
                if (childFilter != null)
                {
                    break;
                }
            }

            if (childFilter == null)
            {
                base.AddElementExpression(stringBuilder, mdxElement);
                return;
            }

            int mdxCollectionMemberDepth = mdxCollectionElement.MemberDepth;

            //generate new Mdx
            StringBuilder childFilterMdxStringBuilder = new StringBuilder();
            var isFirst = true;
            foreach (var filterElement in childFilter.CollectionElements)
            {
                // Every element of the matched filter must be an MdxDimensionMember, or this cast
                // throws.
                var filterElementAsMdxDimensionMember = (MdxDimensionMember)filterElement;
                // Only direct children of the expanded member count: one level deeper and with it
                // as parent.
                if (filterElementAsMdxDimensionMember.MemberDepth == mdxCollectionMemberDepth + 1 && filterElementAsMdxDimensionMember.Parent.ElementUniqueName == mdxCollectionElement.ElementUniqueName)
                {
                    // Terms are nested left to right: children A, B and C give
                    // "Union(Union(Ancestors(A, d), Ancestors(B, d)), Ancestors(C, d))", where d
                    // is each child's own depth.
                    if (!isFirst)
                    {
                        childFilterMdxStringBuilder.Insert(0, "Union(");
                        childFilterMdxStringBuilder.Append(", ");
                    }
                    childFilterMdxStringBuilder.Append("Ancestors(" + filterElement.MdxExpression + ", " + filterElementAsMdxDimensionMember.MemberDepth + ")");
                    if (!isFirst)
                    {
                        childFilterMdxStringBuilder.Append(")");
                    }
                    isFirst = false;
                }

            }

            StringBuilder mdxStringBuilder = new StringBuilder();
           
            // At depth 0 the plain children expression is used. Deeper members get a collection
            // holding the member itself followed by the children element.
            if (mdxCollectionMemberDepth == 0)
            {
                 base.AddElementExpression(mdxStringBuilder, mdxElement);
            }
            else
            {
                MdxElementCollectionElement elementCollection = new MdxElementCollectionElement();
                MdxSingleElement singleMemberElement = new MdxSingleElement(mdxCollectionElement.ElementUniqueName, mdxCollectionElement.ElementUniqueName, mdxCollectionElement.MemberDepth);
                elementCollection.AddElement(singleMemberElement);
                elementCollection.AddElement(mdxElement);
                mdxStringBuilder.Append(elementCollection.MdxExpression);
            }
      
            // The result is "Intersect(<set>, <union>)", appended to the caller's builder.
            mdxStringBuilder.Insert(0, "Intersect(");
            mdxStringBuilder.Append(", " + childFilterMdxStringBuilder + ")");
            stringBuilder.Append(mdxStringBuilder);
        }
    }
}
