/*
 * Plain record that pairs an interceptor object with its name and priority.
 */
namespace SolmeTix.Actions
{
    internal class InterceptorInfo
    {
        public int Priority { get; set; }

        public string Name { get; set; }

        public object Interceptor { get; set; }
    }
}
