using System;
using System.Diagnostics.CodeAnalysis;

namespace vc.cppcli.attributes.gn
{
    // C++/CLI bug workaround: Cannot declare referenced type as inline namespace, since the namespaces were all merged
    // in this assembly. Thus, do it with an attribute.
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    [SuppressMessage("ReSharper", "CheckNamespace")] // Must match (shorter) namespace name
    internal class CppInlineNamespaceAttribute : System.Attribute
    {
        // ReSharper disable once UnusedParameter.Local
        public CppInlineNamespaceAttribute(string dummyParameterName)
        {
        }
    }
}

namespace vc.cppcli.attributes.am
{
    // C++/CLI bug workaround: Cannot declare referenced type as inline namespace, since the namespaces were all merged
    // in this assembly. Thus, do it with an attribute.
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    [SuppressMessage("ReSharper", "CheckNamespace")] // Must match (shorter) namespace name
    internal class CppInlineNamespaceAttribute : System.Attribute
    {
        // ReSharper disable once UnusedParameter.Local
        public CppInlineNamespaceAttribute(string dummyParameterName)
        {
        }
    }
}
