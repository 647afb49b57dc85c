/*
 * Links a property's set action to its entity's object edit action. The set action's validator
 * also runs the edit action's validation. It also gains converters that turn set-property
 * arguments, a pair whose first item is the entity, or a bare entity into ObjectEditActionArgs
 * carrying the property name.
 */
using SolmeTix.Actions.Objects;
using SolmeTix.Utils;
using SolmeTix.Validation;

namespace SolmeTix.Actions.PropertyAccess
{
	public class SetPropertyToObjectEditDependencyTuner<ENTITY, PROPERTY> : ActionTuner<ISetPropertyAction<ENTITY, PROPERTY>>
	{
		protected override void Tune(ISetPropertyAction<ENTITY, PROPERTY> action, IActionManager actionManager)
		{
			// Looked up once, at tuning time, with an empty key; the rule below captures it.
			var editCurrentEntityAction = actionManager.GetAction<IObjectEditAction<ENTITY>>(string.Empty);
			var propertyName = action.PropertyName;

			action.Validator.AddRule(new DynamicRule<ObjectEditActionArgs<ENTITY>>(
				args => editCurrentEntityAction.Validator.Validate<ObjectEditActionArgs<ENTITY>>(args, ExceptionAction.Ignore)));

			var converter = action.Validator.ArgumentConverter;
			converter.AddConverter(new ArgumentConverter<SetPropertyActionArgs<ENTITY, PROPERTY>, ObjectEditActionArgs<ENTITY>>(
				args => new ObjectEditActionArgs<ENTITY>(args.Owner, propertyName)));
			converter.AddConverter(new FromPairConverter<ENTITY, PROPERTY, ObjectEditActionArgs<ENTITY>>(
				pair => new ObjectEditActionArgs<ENTITY>(pair.Item1, propertyName)));
			if (typeof(ENTITY) != typeof(PROPERTY))
				converter.AddConverter(new ArgumentConverter<ENTITY, ObjectEditActionArgs<ENTITY>>(
					entity => new ObjectEditActionArgs<ENTITY>(entity, propertyName)));
		}
	}
}
