/*
 * Registers argument converters on an object-edit action's validator so its arguments can be
 * passed in several shapes. These shapes are an (entity, property name) pair, an
 * ObjectEditActionArgs, or either part alone. Each registration adds one conversion direction.
 */
using System;
using SolmeTix.Utils;

namespace SolmeTix.Actions.Objects
{
    public class ObjectEditArgsConverterTuner<ENTITY> : ActionTuner<IObjectEditAction<ENTITY>>
    {
        protected override void Tune(IObjectEditAction<ENTITY> action, IActionManager actionManager)
        {
            IExtentableArgumentConverter argumentConverter = action.Validator.ArgumentConverter;

            argumentConverter.AddConverter(new FromPairToPairConverter<ENTITY, string>());
            argumentConverter.AddConverter(new FromPairConverter<ENTITY, string, ObjectEditActionArgs<ENTITY>>(pair => new ObjectEditActionArgs<ENTITY>(pair.Item1, pair.Item2)));
            argumentConverter.AddConverter(new ArgumentConverter<ObjectEditActionArgs<ENTITY>, Pair<ENTITY, string>>(args => new Pair<ENTITY, string>(args.Object, args.PropertyName)));
            argumentConverter.AddConverter(new FromPairToType1Converter<ENTITY, string>());
            argumentConverter.AddConverter(new ArgumentConverter<ObjectEditActionArgs<ENTITY>, ENTITY>(args => args.Object));
            argumentConverter.AddConverter(new FromPairToType2Converter<ENTITY, string>());
            argumentConverter.AddConverter(new ArgumentConverter<ObjectEditActionArgs<ENTITY>, string>(args => args.PropertyName));
        }
    }
}
