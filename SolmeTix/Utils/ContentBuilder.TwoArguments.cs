namespace SolmeTix.Utils
{    
    public abstract class ContentBuilder<ARG1, ARG2> : ContentBuilder, IContentBuilder<ARG1, ARG2>
    {
        /// <summary>
        /// Typed entry points for a builder that takes two arguments.
        /// </summary>
        public abstract bool CanBuild(ARG1 arg1, ARG2 arg2);
        public abstract void Build(ARG1 arg1, ARG2 arg2);
    }
}
