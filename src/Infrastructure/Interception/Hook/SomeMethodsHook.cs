/*
 * Proxy generation hook that narrows interception to methods whose names are in a given list,
 * compared case-insensitively.
 */
using System;
using System.Linq;
using System.Reflection;
using Castle.DynamicProxy;

namespace Fellow.Epi.Metrics.Infrastructure.Interception.Hook
{
    public class SomeMethodsHook : AllMethodsHook
    {
        private readonly string[] _methods;

        public SomeMethodsHook(params string[] methodNames)
        {
            _methods = methodNames;
        }

        public override bool ShouldInterceptMethod(Type type, MethodInfo methodInfo)
        {
            // The AllMethodsHook rules apply first, so a method they reject stays unintercepted
            // even when its name is listed.
            if (!base.ShouldInterceptMethod(type, methodInfo))
                return false;

            return _methods
                .Contains(methodInfo.Name, StringComparer.InvariantCultureIgnoreCase);
        }
    }
}
