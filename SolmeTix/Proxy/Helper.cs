/*
 * Shared reflection helpers for proxy generation. The binding flags cover public and non-public
 * instance or static members. GetMethodParameters turns a method's parameters into DSL Parameter
 * descriptions in declaration order, keeping each one's name, type and in/out flags.
 */
using System.Reflection;
using SolmeTix.Proxy.Helpers;


namespace SolmeTix.Proxy
{
    static class Helper
    {
        public static readonly BindingFlags AllInstanceMembers = 
            BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic;
        public static readonly BindingFlags AllStaticMembers =
            BindingFlags.Public | BindingFlags.Static | BindingFlags.NonPublic;

        public static Parameter[] GetMethodParameters(MethodInfo method)
        {
            var pars = method.GetParameters();
            var result = new Parameter[pars.Length];
            for (int i = 0; i < pars.Length; i++)
            {
                result[i] = new Parameter(pars[i].Name)
                    .OfType(pars[i].ParameterType)
                    .InputIf(pars[i].IsIn)
                    .OutputIf(pars[i].IsOut);
            }

            return result;
        }
    }
}
