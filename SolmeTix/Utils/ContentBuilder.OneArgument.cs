/*
 * Base for content builders taking one typed argument.
 */
namespace SolmeTix.Utils
{    
    public abstract class ContentBuilder<ARG> : ContentBuilder, IContentBuilder<ARG>
    {
        public abstract bool CanBuild(ARG arg);
        public abstract void Build(ARG arg);
    }
}
