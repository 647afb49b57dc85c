/*
 * Registers converters on a collection-change action's validator that turn its arguments into a
 * pair of the owner and the item's runtime Type. Rules written for that pair can then check an
 * item by its actual class.
 */
using System;
using SolmeTix.Utils;

namespace SolmeTix.Actions.Collections
{
    public class ChangeCollectionActionArgsConverterToItemTypeTuner<TYPE, ITEM> : ActionTuner<IChangeCollectionAction<TYPE, ITEM>>
    {
        protected override void Tune(IChangeCollectionAction<TYPE, ITEM> action, IActionManager actionManager)
        {
            var validatorConvert = action.Validator.ArgumentConverter;
            validatorConvert.AddConverter(new ArgumentConverter<ChangeCollectionActionArgs<TYPE, ITEM>, Pair<TYPE, Type>>(args => new Pair<TYPE, Type>(args.Owner, args.Item.GetType())));
            // GetType is called on the item itself, so a null item throws NullReferenceException
            // during conversion.
            validatorConvert.AddConverter(new FromPairConverter<TYPE, ITEM, Pair<TYPE, Type>>(args => new Pair<TYPE, Type>(args.Item1, args.Item2.GetType())));
            validatorConvert.AddConverter(new FromPairToPairConverter<TYPE, Type>());
        }
    }
}
