using System.ComponentModel;


namespace NormeTra.UaBase
{
    // The custom type descriptor that ModelTypeDescriptionProvider caches per type: it answers
    // through the parent provider's descriptor it is given.
    internal sealed class ModelTypeDescriptor : CustomTypeDescriptor
    {
        public ModelTypeDescriptor(ICustomTypeDescriptor parent) : base(parent) { }
    }
}
