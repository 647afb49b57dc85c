/*
 * Turns an arbitrary object into an IBuildPart, and is exported to MEF as the IBuildPartParser.
 * Objects already implementing IBuildPart pass through unchanged. Others are matched against the
 * generic IContentBuilder and IFactory interfaces, and Activate wraps them in the
 * ContentBuilderPart or FactoryPart closed over the same generic arguments.
 */
using System;
using System.ComponentModel.Composition;

namespace SolmeTix.Utils
{
    [Export(typeof(IBuildPartParser))]
    internal class BuildPartParser : IBuildPartParser
    {
        /// <summary>
        /// The checks run in a fixed order: two type arguments, then one, then three, then four,
        /// with the content builder tested before the factory at each arity. An object implementing
        /// several of these interfaces is wrapped only for the first match. Null or unmatched
        /// objects return false with result null.
        /// </summary>
        public bool TryParse(object buildPart, out IBuildPart result)
        {
            result = buildPart as IBuildPart;

            if (result != null)
            {
                return true;
            }

            if (buildPart == null)
            {
                return false;
            }

            var type = buildPart.GetType();

            // The open generic interface is passed to Is, so a closed implementation such as
            // IContentBuilder<A, B> matches it.
            if (type.Is(typeof(IContentBuilder<,>)))
            {
                return Activate(buildPart, typeof(IContentBuilder<,>), typeof(ContentBuilderPart<,>), out result);
            }

            if (type.Is(typeof(IFactory<,>)))
            {
                return Activate(buildPart, typeof(IFactory<,>), typeof(FactoryPart<,>), out result);
            }

            if (type.Is(typeof(IContentBuilder<>)))
            {
                return Activate(buildPart, typeof(IContentBuilder<>), typeof(ContentBuilderPart<>), out result);
            }

            if (type.Is(typeof(IFactory<>)))
            {
                return Activate(buildPart, typeof(IFactory<>), typeof(FactoryPart<>), out result);
            }

            if (type.Is(typeof(IContentBuilder<,,>)))
            {
                return Activate(buildPart, typeof(IContentBuilder<,,>), typeof(ContentBuilderPart<,,>), out result);
            }

            if (type.Is(typeof(IFactory<,,>)))
            {
                return Activate(buildPart, typeof(IFactory<,,>), typeof(FactoryPart<,,>), out result);
            }

            if (type.Is(typeof(IContentBuilder<,,,>)))
            {
                return Activate(buildPart, typeof(IContentBuilder<,,,>), typeof(ContentBuilderPart<,,,>), out result);
            }

            if (type.Is(typeof(IFactory<,,,>)))
            {
                return Activate(buildPart, typeof(IFactory<,,,>), typeof(FactoryPart<,,,>), out result);
            }

            return false;
        }

        /// <summary>
        /// The interface's type arguments are read from the object's concrete type, and the wrapper
        /// type is closed over them. For example, an object implementing IFactory&lt;A, B&gt;
        /// becomes FactoryPart&lt;A, B&gt;, constructed with that object. A constructor failure
        /// throws instead of returning false.
        /// </summary>
        private bool Activate(object buildPart, Type buildPartBase, Type buildPartType, out IBuildPart result)
        {
            Type[] types = buildPart.GetType().GetGenericArguments(buildPartBase);
            Type actualPartType = buildPartType.MakeGenericType(types);

            result = (IBuildPart)Activator.CreateInstance(actualPartType, buildPart);
            return true;
        }
    }
}
