/*
 * Makes each change to an entity's collection property also pass the validator of that entity's
 * IObjectEditAction. Tune adds a rule that runs that validation with exceptions ignored. It also
 * adds converters that turn every argument shape the collection action may see into
 * ObjectEditActionArgs for the owner and the collection's property name.
 */
using SolmeTix.Actions.Objects;
using SolmeTix.Utils;
using SolmeTix.Validation;

namespace SolmeTix.Actions.Collections
{
	public class CollectionChangeToEditEntityDependencyTuner<TYPE, ITEM> : ActionTuner<IChangeCollectionAction<TYPE, ITEM>>
	{
		protected override void Tune(IChangeCollectionAction<TYPE, ITEM> action, IActionManager actionManager)
		{
			var editCurrentEntityAction = actionManager.GetAction<IObjectEditAction<TYPE>>(string.Empty);
			var propertyName = action.PropertyName;

			action.Validator.AddRule(new DynamicRule<ObjectEditActionArgs<TYPE>>(
				(args) => editCurrentEntityAction.Validator.Validate(args, ExceptionAction.Ignore)));

			var converter = action.Validator.ArgumentConverter;

			converter.AddConverter(new FromPairConverter<TYPE, ITEM, ObjectEditActionArgs<TYPE>>(
				(pair) => new ObjectEditActionArgs<TYPE>(pair.Item1, propertyName)));

			converter.AddConverter(new ArgumentConverter<ChangeCollectionActionArgs<TYPE, ITEM>, ObjectEditActionArgs<TYPE>>(
				(args) => new ObjectEditActionArgs<TYPE>(args.Owner, propertyName)));

			converter.AddConverter(new FromPairConverter<TYPE, System.Type, ObjectEditActionArgs<TYPE>>(
				(args) => new ObjectEditActionArgs<TYPE>(args.Item1, propertyName)));

			// This converter is skipped when TYPE equals ITEM, since a lone item would then also
			// match and be validated as if it were the owner.
			if (typeof(TYPE) != typeof(ITEM))
				converter.AddConverter(new ArgumentConverter<TYPE, ObjectEditActionArgs<TYPE>>(
					(entity) => new ObjectEditActionArgs<TYPE>(entity, propertyName)));
		}
	}
}
