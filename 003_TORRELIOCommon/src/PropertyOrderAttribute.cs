/*
 * Lets properties carry a numeric order that PropertySorter, an ExpandableObjectConverter, applies
 * when a type descriptor lists an object's properties. Properties marked with
 * PropertyOrderAttribute come first, in ascending Order, and unmarked ones go last. Ties and
 * unmarked properties are sorted by name.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace TORRELIO.Common
{
    [AttributeUsage(AttributeTargets.Property)]
    public class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(int order)
        {
            Order = order;
        }

        public int Order
        {
            get;
            private set;
        }
    }

    public class PropertySorter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override PropertyDescriptorCollection GetProperties(
            ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            var collection = base.GetProperties(context, value, attributes);

            // Unmarked properties get int.MaxValue so they sort after every marked one. For
            // example, A with order 2, B with order 1 and unmarked C give B, A, C.
            var propertyNames = from descriptor in 
                                (from descriptor in collection.Cast<PropertyDescriptor>()
                                 let order = descriptor.Attributes[typeof(PropertyOrderAttribute)] as PropertyOrderAttribute
                                 select new
                                 {
                                     Name = descriptor.Name,
                                     Order = order != null ? order.Order : int.MaxValue
                                 })
                                 orderby descriptor.Order, descriptor.Name
                                 select descriptor.Name;

            return collection.Sort(propertyNames.ToArray());
        }
    }
}
