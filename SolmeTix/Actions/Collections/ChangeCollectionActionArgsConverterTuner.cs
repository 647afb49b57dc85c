/*
 * Registers converters on a collection-change action's validator that recast the action's
 * arguments into the shapes a validation rule may take: the item alone, the owner alone, an
 * owner/item pair, a collection/item pair and an owner/collection/item triple. The converters
 * added last take pairs as their input rather than the action's own argument type, so values
 * already in pair form can be recast further.
 */
using System.Collections.Generic;
using SolmeTix.Utils;

namespace SolmeTix.Actions.Collections
{
    public class ChangeCollectionActionArgsConverterTuner<TYPE, ITEM> : ActionTuner<IChangeCollectionAction<TYPE, ITEM>>
    {
        protected override void Tune(IChangeCollectionAction<TYPE, ITEM> action, IActionManager actionManager)
        {
            var validatorConvert = action.Validator.ArgumentConverter;
            validatorConvert.AddConverter(new ArgumentConverter<ChangeCollectionActionArgs<TYPE, ITEM>, ITEM>(args => args.Item));
            // The owner converter is skipped when TYPE equals ITEM, because it would then target
            // the same type as the item converter above.
            if (typeof(TYPE) != typeof(ITEM))
                validatorConvert.AddConverter(new ArgumentConverter<ChangeCollectionActionArgs<TYPE, ITEM>, TYPE>(args => args.Owner));
            validatorConvert.AddConverter(new ArgumentConverter<ChangeCollectionActionArgs<TYPE, ITEM>, Pair<TYPE, ITEM>>(args => new Pair<TYPE, ITEM>(args.Owner, args.Item)));
            validatorConvert.AddConverter(new ArgumentConverter<ChangeCollectionActionArgs<TYPE, ITEM>, Pair<ICollection<ITEM>, ITEM>>(args => new Pair<ICollection<ITEM>, ITEM>(args.Collection, args.Item)));
            validatorConvert.AddConverter(new ArgumentConverter<ChangeCollectionActionArgs<TYPE, ITEM>, Triple<TYPE, ICollection<ITEM>, ITEM>>(args => new Triple<TYPE, ICollection<ITEM>, ITEM>(args.Owner, args.Collection, args.Item)));

            // These four converters start from Pair instances instead of
            // ChangeCollectionActionArgs.
            validatorConvert.AddConverter(new FromPairToType2Converter<TYPE, ITEM>());
            validatorConvert.AddConverter(new FromPairToType2Converter<ICollection<ITEM>, ITEM>());
            validatorConvert.AddConverter(new FromPairToPairConverter<ICollection<ITEM>, ITEM>());
            validatorConvert.AddConverter(new FromPairToPairConverter<TYPE, ITEM>());

        }
    }
}
