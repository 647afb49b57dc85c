/*
 * Abstract single-argument factory that combines ContentBuilder ordering with the IFactory
 * contract.
 */
namespace SolmeTix.Utils
{
    public abstract class Factory<ARG, RESULT> : ContentBuilder, IFactory<ARG, RESULT>
    {
        public abstract bool CanBuild(ARG arg);
        public abstract RESULT Build(ARG arg);
    }
}
