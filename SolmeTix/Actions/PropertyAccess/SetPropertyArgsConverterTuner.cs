/*
 * Registers converters on each set-property action's validator from SetPropertyActionArgs to the
 * new value, to an owner-value Pair and to the owner, plus converters that start from that Pair.
 */
using System.ComponentModel.Composition;
using SolmeTix.Utils;

namespace SolmeTix.Actions.PropertyAccess
{
    public class SetPropertyArgsConverterTuner<TYPE, PROPERTY>
        : SetPropertyActionTuner<TYPE, PROPERTY>
    {
        protected override void Tune(ISetPropertyAction<TYPE, PROPERTY> action, IActionManager actionManager)
        {
            var converter = action.Validator.ArgumentConverter;

            converter.AddConverter(new ArgumentConverter<SetPropertyActionArgs<TYPE, PROPERTY>, PROPERTY>(args => args.Value));
            converter.AddConverter(new ArgumentConverter<SetPropertyActionArgs<TYPE, PROPERTY>, Pair<TYPE, PROPERTY>>(args => new Pair<TYPE, PROPERTY>(args.Owner, args.Value)));
            // When TYPE and PROPERTY are the same type, an owner converter would target the same
            // type as the value converter, so it is skipped and only the value converter answers;
            // the Pair-to-Type1 converter below is skipped for the same reason.
            if (typeof(TYPE) != typeof(PROPERTY))
            {
                converter.AddConverter(new ArgumentConverter<SetPropertyActionArgs<TYPE, PROPERTY>, TYPE>(args => args.Owner));
            }

            converter.AddConverter(new FromPairToPairConverter<TYPE, PROPERTY>());
            converter.AddConverter(new FromPairToType2Converter<TYPE, PROPERTY>());
            if (typeof(TYPE) != typeof(PROPERTY))
            {
                converter.AddConverter(new FromPairToType1Converter<TYPE, PROPERTY>());
            }
            
        }
    }
}
