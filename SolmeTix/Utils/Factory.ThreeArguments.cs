/*
 * Content-builder base for factories that check and build a RESULT from three arguments.
 */
namespace SolmeTix.Utils
{
	public abstract class Factory<ARG1, ARG2, ARG3, RESULT> 
		: ContentBuilder, IFactory<ARG1, ARG2, ARG3, RESULT>
	{
		public abstract bool CanBuild(ARG1 arg1, ARG2 arg2, ARG3 arg3);
		public abstract RESULT Build(ARG1 arg1, ARG2 arg2, ARG3 arg3);
	}
}
