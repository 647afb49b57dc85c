/*
 * Builds a typed rule set by name, either from a container type or from an instance.
 */
using System;

namespace SolmeTix.Validation
{
    public interface IValidationContainerParser
    {
        IRuleSet<ARGS> Parse<ARGS>(Type containerType, string ruleSetName);
        IRuleSet<ARGS> Parse<ARGS>(object instance, string ruleSetName);
    }
}
