/*
 * Base for proxy content builders that hands subclasses the all-instance-members and
 * all-static-members binding flags defined on Helper.
 */
using System.Reflection;
using SolmeTix.Utils;

namespace SolmeTix.Proxy.Generators
{
    public abstract class BaseGenerator<NODE, INFO> : ContentBuilder<NODE, INFO>
    {
        protected BindingFlags AllInstanceMembers
        {
            get
            {
                return Helper.AllInstanceMembers;
            }
        }
        protected BindingFlags AllStaticMembers
        {
            get
            {
                return Helper.AllStaticMembers;
            }
        }
    }
}
