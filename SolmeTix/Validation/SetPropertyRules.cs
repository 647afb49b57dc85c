/*
 * Declares attribute-based validation rules for properties and a base container that attaches
 * rules to set-property actions. Each attribute only records its parameters; numeric, date and
 * character arguments are stored as strings through ToString. Container<T> binds to one property
 * of T chosen by an expression. It collects the rule-set names from FromRuleSet attributes plus a
 * null entry, accepts only matching set-property actions, and lists the argument types a validator
 * may take.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using SolmeTix.Actions;
using SolmeTix.Actions.PropertyAccess;
using SolmeTix.Utils;

#endregion

namespace SolmeTix.Validation {

	public class SetPropertyRules {
		public SetPropertyRules() {}

		/// <summary>
		/// Each overload passes its value as text to the comparison base, so 5L is kept as "5".
		/// </summary>
		[Serializable]
		[AttributeUsage(
			AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
		public class GreaterThanAttribute : BaseCompareAttribute {
			public GreaterThanAttribute(string value) : base(value) {
			}

			/// <summary>
			/// DateTime and double use culture-sensitive ToString, so the stored text follows the
			/// culture current when the attribute is constructed.
			/// </summary>
			public GreaterThanAttribute(DateTime value) : base(value.ToString()) {
			}

			public GreaterThanAttribute(long value) : base(value.ToString()) {
			}

			public GreaterThanAttribute(double value) : base(value.ToString()) {
			}

			/// <summary>
			/// A char becomes a one-character string, e.g. 'a' becomes "a".
			/// </summary>
			public GreaterThanAttribute(char value) : base(value.ToString()) {
			}
		}

		[Serializable]
		[AttributeUsage(
			AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
		public class NotEqualAttribute : BaseCompareAttribute {
			public NotEqualAttribute(string value) : base(value) {
			}

			public NotEqualAttribute(DateTime value) : base(value.ToString()) {
			}

			public NotEqualAttribute(long value) : base(value.ToString()) {
			}

			public NotEqualAttribute(double value) : base(value.ToString()) {
			}

			public NotEqualAttribute(char value) : base(value.ToString()) {
			}
		}

		[Serializable]
		[AttributeUsage(
			AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
		public class LessThanAttribute : BaseCompareAttribute {
			public LessThanAttribute(string value) : base(value) {
			}

			public LessThanAttribute(DateTime value) : base(value.ToString()) {
			}

			public LessThanAttribute(long value) : base(value.ToString()) {
			}

			public LessThanAttribute(double value) : base(value.ToString()) {
			}

			public LessThanAttribute(char value) : base(value.ToString()) {
			}
		}

		[Serializable]
		[AttributeUsage(
			AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
		public class MaximumAttribute : BaseCompareAttribute {
			public MaximumAttribute(string value) : base(value) {
			}

			public MaximumAttribute(DateTime value) : base(value.ToString()) {
			}

			public MaximumAttribute(long value) : base(value.ToString()) {
			}

			public MaximumAttribute(double value) : base(value.ToString()) {
			}

			public MaximumAttribute(char value) : base(value.ToString()) {
			}
		}

		[Serializable]
		[AttributeUsage(
			AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
		public class MinimumAttribute : BaseCompareAttribute {
			public MinimumAttribute(string value) : base(value) {
			}

			public MinimumAttribute(DateTime value) : base(value.ToString()) {
			}

			public MinimumAttribute(long value) : base(value.ToString()) {
			}

			public MinimumAttribute(double value) : base(value.ToString()) {
			}

			public MinimumAttribute(char value) : base(value.ToString()) {
			}
		}

		[Serializable]
		[AttributeUsage(
			AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
		public class MinimumLengthAttribute : BaseValidationAttribute {
			public MinimumLengthAttribute(int length) {
				MinLength = length;
			}

			public int MinLength { get; set; }
		}

		[Serializable]
		[AttributeUsage(
			AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
		public class MaximumLengthAttribute : BaseValidationAttribute {
			public MaximumLengthAttribute(int length) {
				// Stored one higher than given: MaximumLength(10) sets MaxLength to 11.
				MaxLength = length + 1;
			}

			public int MaxLength { get; set; }
		}

		[Serializable]
		[AttributeUsage(
			AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
		public class BetweenAttribute : BaseValidationAttribute {
			/// <summary>
			/// Bounds are kept as strings in the order given; nothing here compares min with max.
			/// </summary>
			public BetweenAttribute(string min, string max) {
				Min = min;
				Max = max;
			}

			/// <summary>
			/// Typed overloads convert both bounds through ToString, e.g. (1L, 10L) stores "1" and
			/// "10".
			/// </summary>
			public BetweenAttribute(DateTime min, DateTime max) : this(min.ToString(), max.ToString()) {
			}

			public BetweenAttribute(long min, long max) : this(min.ToString(), max.ToString()) {
			}

			public BetweenAttribute(double min, double max) : this(min.ToString(), max.ToString()) {
			}

			public BetweenAttribute(char min, char max) : this(min.ToString(), max.ToString()) {
			}

			public string Min { get; set; }

			public string Max { get; set; }
		}

		[Serializable]
		[AttributeUsage(
			AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
		public class EqualAttribute : BaseCompareAttribute {
			public EqualAttribute(string value) : base(value) {
			}

			public EqualAttribute(DateTime value) : base(value.ToString()) {
			}

			public EqualAttribute(long value) : base(value.ToString()) {
			}

			public EqualAttribute(double value) : base(value.ToString()) {
			}

			public EqualAttribute(char value) : base(value.ToString()) {
			}
		}

		[Serializable]
		[AttributeUsage(
			AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
		public class MatchAttribute : BaseValidationAttribute {
			public MatchAttribute() {}

			public MatchAttribute(string pattern) {
				Pattern = pattern;
			}

			public string Pattern { get; set; }
		}

		[Serializable]
		[AttributeUsage(
			AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
		public class BelongToAttribute : BaseValidationAttribute {
			/// <summary>
			/// A single string argument binds here rather than to the params overload. It is split
			/// on semicolons and each piece trimmed, so "a; b ;c" gives a, b, c. Empty pieces from
			/// "a;;b" are kept, and null becomes one empty entry.
			/// </summary>
			public BelongToAttribute(string values) {
				if (values == null) {
					values = string.Empty;
				}
				Values = values.Split(';');
				for (var i = 0; i < Values.Length; i++) {
					Values[i] = Values[i].Trim();
				}
			}

			/// <summary>
			/// Two or more strings, or an explicit array, are stored as is, without splitting or
			/// trimming.
			/// </summary>
			public BelongToAttribute(params string[] values) {
				Values = values;
			}

			public BelongToAttribute(params DateTime[] values) : this(ToStringArray(values)) {
			}

			public BelongToAttribute(params long[] values) : this(ToStringArray(values)) {
			}

			public BelongToAttribute(params double[] values) : this(ToStringArray(values)) {
			}

			public BelongToAttribute(params char[] values) : this(ToStringArray(values)) {
			}

			/// <summary>
			/// Converts each element through ToString for the typed params overloads, e.g. {1L, 2L}
			/// gives {"1", "2"}; Array.ConvertAll throws on a null array.
			/// </summary>
			public static string[] ToStringArray<T>(T[] source) {
				return Array.ConvertAll(source, x => x.ToString());
			}

			public string[] Values { get; set; }
		}

		[Serializable]
		[AttributeUsage(
			AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
		public class NotNullAttribute : BaseValidationAttribute {
			public NotNullAttribute() {}
		}

		[Serializable]
		[AttributeUsage(
			AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
		public class LengthIsEqualAttribute : BaseValidationAttribute {
			public LengthIsEqualAttribute(int length) {
				ValidLength = length;
			}

			public int ValidLength { get; set; }
		}

		[Serializable]
		[AttributeUsage(
			AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
		public class FromRuleSetAttribute : BaseFromRuleSetAttribute {
			/// <summary>
			/// Container&lt;T&gt; reads RuleSet from these and skips those whose RuleSet is null.
			/// </summary>
			public FromRuleSetAttribute() {}

			public FromRuleSetAttribute(string ruleSetName) : base(ruleSetName) {}

			public FromRuleSetAttribute(Type containerType) : base(containerType) {}

			public FromRuleSetAttribute(string ruleSetName, Type containerType) : base(ruleSetName, containerType) {}
		}

		/// <summary>
		/// Subclasses name the property in their constructor and may override
		/// GetValidationArgumentsTypes.
		/// </summary>
		public abstract class Container<T> : RulesContainer<IObjectPropertyAction> {
			private IEnumerable<string> _ruleSetNames;

			protected PropertyInfo Property { get; private set; }

			/// <summary>
			/// Compared with the action's PropertyName for interface properties, e.g.
			/// "Ns.IShape.Area".
			/// </summary>
			private string PropertyFullName {
				get { return "{0}.{1}".FormatWith(Property.DeclaringType.FullName, Property.Name); }
			}


			public Container(Expression<Func<T, object>> propertyExpression) {
				Property = Type<T>.GetProperty(propertyExpression);
				// Only attributes placed directly on this property count. Names are de-duplicated
				// and one null is appended, so attributes "A", "A", "B" give A, B, null.
				_ruleSetNames = Property
					.GetCustomAttributes<FromRuleSetAttribute>(false)
					.Where(attribute => attribute.RuleSet != null)
					.Select(attribute => attribute.RuleSet)
					.Distinct()
					.Concat(new string[1]);
			}

			protected override IEnumerable<string> RuleSets {
				get { return _ruleSetNames; }
			}

			/// <summary>
			/// Matches on the plain property name. For properties declared on an interface it also accepts
			/// "DeclaringTypeFullName.Name". The owner type must be assignable to T, and the
			/// property type must match exactly.
			/// </summary>
			protected sealed override bool CanTune(IObjectPropertyAction action) {
				Type actionType = action.GetType();
				if (!actionType.Is(typeof(ISetPropertyAction<,>))) {
					return false;
				}
				if (Property.Name != action.PropertyName) {
					if (!Property.DeclaringType.IsInterface) {
						return false;
					}
					if (PropertyFullName != action.PropertyName) {
						return false;
					}
				}
				// Element 0 is the action's owner type and element 1 its property type.
				Type[] argsTypes = actionType.GetGenericArguments(typeof(ISetPropertyAction<,>));

				// A derived owner passes: Container<Animal> tunes a set action on Dog when Dog
				// derives from Animal. An int property, however, does not match an int? action.
				if (!typeof(T).IsAssignableFrom(argsTypes[0])) {
					return false;
				}
				if (Property.PropertyType != argsTypes[1]) {
					return false;
				}
				return true;
			}

			protected sealed override IEnumerable<Type> GetValidationArguments(IObjectPropertyAction action) {
				Type actionType = action.GetType();
				Type[] argsTypes = actionType.GetGenericArguments(typeof(ISetPropertyAction<,>));
				return GetValidationArgumentsTypes(argsTypes[0], argsTypes[1]);
			}

			/// <summary>
			/// Yields, in this order, the full args type, the owner/value Pair, the bare value and
			/// the owner. The owner is yielded only when neither type is assignable from the other,
			/// so owner Person with a string property gives all four. A Person-typed property on
			/// Person omits the owner.
			/// </summary>
			protected virtual IEnumerable<Type> GetValidationArgumentsTypes(Type ownerType, Type propertyType) {
				yield return typeof(SetPropertyActionArgs<,>).MakeGenericType(ownerType, propertyType);
				yield return typeof(Pair<,>).MakeGenericType(ownerType, propertyType);
				yield return propertyType;
				if (!ownerType.IsAssignableFrom(propertyType) && !propertyType.IsAssignableFrom(ownerType)) {
					yield return ownerType;
				}
			}
		}

	}
}
