/*
 * Merges several container parsers into one. Each Parse overload asks every inner parser for the
 * same container, type or instance, and the same rule-set name. The first non-null rule set is
 * kept and the rules of later results are registered into it. The constructor adds three parsers
 * and subclasses can add more with AddParser.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using SolmeTix.Utils;

namespace SolmeTix.Validation
{
    [Export(typeof(IValidationContainerParser))]
	public class ValidationContainerParserComposite : IValidationContainerParser
    {
        public ValidationContainerParserComposite()
        {
            innerParsers.Add(new ValidationContainerParserDefault());
            innerParsers.Add(new ValidationContainerParserBooleanResult());
            innerParsers.Add(new ValidationContainerParserFromPair());
        }

        /// <summary>
        /// Adding a parser instance that is already present has no effect, since the store is a
        /// set.
        /// </summary>
        protected void AddParser(IValidationContainerParser parser)
        {
            innerParsers.Add(parser);
        }

        #region IValidationContainerParser Members

        public IRuleSet<ARGS> Parse<ARGS>(Type containerType, String ruleSetName)
        {
            IRuleSet<ARGS> ruleset = null;
            foreach (var parser in innerParsers)
            {
                // A parser returning null here leaves the slot open, so the next parser's result
                // becomes the base set.
                if (ruleset == null)
                {
                    ruleset = parser.Parse<ARGS>(containerType, ruleSetName);
                }
                else
                {
                    ruleset.RegisterRules(parser.Parse<ARGS>(containerType, ruleSetName).Rules);
                }
            }
            return ruleset;
        }

        public IRuleSet<ARGS> Parse<ARGS>(Object instance, String ruleSetName)
        {
            IRuleSet<ARGS> ruleset = null;
            foreach (var parser in innerParsers)
            {
                if (ruleset == null)
                {
                    ruleset = parser.Parse<ARGS>(instance, ruleSetName);
                }
                else
                {
                    ruleset.RegisterRules(parser.Parse<ARGS>(instance, ruleSetName).Rules);
                }
            }
            return ruleset;
        }
        #endregion

        /// <summary>
        /// A HashSet keeps each parser once but does not promise that enumeration follows the order
        /// of adding.
        /// </summary>
        private HashSet<IValidationContainerParser> innerParsers = new HashSet<IValidationContainerParser>();
    }
}
