/*
 * Option enums for the TinyIoC container: how it handles duplicate registrations, failed named
 * resolutions and resolution of unregistered types; and the container itself, holding one
 * registered instance per type.
 */
using System;
using System.Collections.Generic;

namespace TinyIoC
{
    public sealed class TinyIoCContainer
    {
        private readonly Dictionary<Type, object> registrations = new Dictionary<Type, object>();

        public static TinyIoCContainer Current { get; } = new TinyIoCContainer();

        public void Register<RegisterType>(RegisterType instance) where RegisterType : class
        {
            registrations[typeof(RegisterType)] = instance;
        }

        public ResolveType Resolve<ResolveType>() where ResolveType : class
        {
            if (registrations.TryGetValue(typeof(ResolveType), out object instance))
                return (ResolveType)instance;
            throw new InvalidOperationException("Unable to resolve type: " + typeof(ResolveType).FullName);
        }
    }

    public enum DuplicateImplementationActions
    {
        RegisterSingle,
        RegisterMultiple,
        Fail
    }

    public enum NamedResolutionFailureActions
    {
        AttemptUnnamedResolution,
        Fail
    }

    public enum UnregisteredResolutionActions
    {
        AttemptResolve,
        Fail,
        GenericsOnly
    }
}
