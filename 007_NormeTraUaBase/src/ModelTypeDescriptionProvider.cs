using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Permissions;


namespace NormeTra.UaBase // Define the namespace for the type description provider
{
    // Define an internal sealed class that inherits from TypeDescriptionProvider
    internal sealed class ModelTypeDescriptionProvider : TypeDescriptionProvider
    {
        // Default constructor that calls another constructor with object type
        public ModelTypeDescriptionProvider() : this(typeof(object)) { }
        // Constructor that accepts a type
        public ModelTypeDescriptionProvider(Type type) : this(TypeDescriptor.GetProvider(type)) { }
        // Constructor that accepts a parent TypeDescriptionProvider
        public ModelTypeDescriptionProvider(TypeDescriptionProvider parent) : base(parent) { }

        // Static method to add a type descriptor
        public static void Add(Type type)
        {
            // Lock the static object to ensure thread safety
            lock (s_lock)
            {
                // Check if a provider is registered for the type; Clear empties only the cache
                if (s_registered.Add(type))
                {
                    // Create a new ModelTypeDescriptionProvider for the type
                    ModelTypeDescriptionProvider provider = new ModelTypeDescriptionProvider(TypeDescriptor.GetProvider(type));
                    // Get the type descriptor for the type
                    provider.GetTypeDescriptor(type, null);
                    // Add the provider to the type descriptor
                    TypeDescriptor.AddProvider(provider, type);
                }
            }
        }

        // Static method to clear a specific type descriptor
        public static void Clear(Type type)
        {
            // Lock the static object to ensure thread safety
            lock (s_lock)
            {
                // Remove the type descriptor from the dictionary
                s_descriptors.Remove(type);
            }
        }

        // Static method to clear all type descriptors
        public static void Clear()
        {
            // Lock the static object to ensure thread safety
            lock (s_lock)
            {
                // Clear the dictionary
                s_descriptors.Clear();
            }
        }

        // Define a static readonly object for lock
        static readonly object s_lock = new object();
        // Define a static readonly set of the types that have a provider registered
        static readonly HashSet<Type> s_registered = new HashSet<Type>();
        // Define a static readonly dictionary to store the type descriptors
        static readonly Dictionary<Type, ICustomTypeDescriptor> s_descriptors = new Dictionary<Type, ICustomTypeDescriptor>();

        // Override the GetTypeDescriptor method
        public sealed override ICustomTypeDescriptor GetTypeDescriptor(Type objectType, object instance)
        {
            // Lock the static object to ensure thread safety
            lock (s_lock)
            {
                // The cache is static and keyed only by type, so every provider instance shares
                // one descriptor per type. The descriptor is built and stored while the lock is
                // held, so concurrent first requests for a type build exactly one
                // ModelTypeDescriptor. It wraps the parent provider's descriptor built with the
                // instance from that first call. Later calls return the cached descriptor whatever
                // instance they pass. Add calls this method before registering, so the entry
                // already exists when the runtime first asks. Clear(type) or Clear() removes
                // entries, and the next request rebuilds them from the parent.
                ICustomTypeDescriptor typeDescriptor = null;
                // Try to get the type descriptor from the dictionary
                if (!s_descriptors.TryGetValue(objectType, out typeDescriptor))
                {
                    // Create a new ModelTypeDescriptor and add it to the dictionary
                    s_descriptors[objectType] = typeDescriptor = new ModelTypeDescriptor(base.GetTypeDescriptor(objectType, instance));
                }

                // Return the type descriptor
                return typeDescriptor;
            }
        }
    }
}
