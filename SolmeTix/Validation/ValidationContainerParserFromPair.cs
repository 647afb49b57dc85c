/*
 * Turns validation methods into rule delegates for actions whose argument is a generic `Pair`.
 * `Fit` accepts such argument types when the base matcher accepts the method against the pair's
 * type arguments with an `IValidationResult` or `Boolean` return. `CreateRuleDelegate` picks a
 * parser by return type. `Parser<ARGS>` reads the pair's type arguments once per `ARGS` and
 * creates a closed `StandartParser` or `BooleanParser`, whose last type argument is the method's
 * first parameter type. The resulting delegate calls the method with `Item1` and `Item2` when
 * `Item1` fits that type, and otherwise returns `ValidationResult.Skip`.
 */
using System;
using System.Reflection;
using SolmeTix.Utils;

namespace SolmeTix.Validation {
	public class ValidationContainerParserFromPair : ValidationContainerParserBase {
		protected override Boolean Fit(MethodInfo method, Type actionArgsType) {
			if(actionArgsType.IsGenericType) {
				var openGenericType = actionArgsType.GetGenericTypeDefinition();
				if(openGenericType == typeof(Pair<,>) || openGenericType == typeof(Pair<,>)) {
					var pairArgs = actionArgsType.GetGenericArguments();

					return Fit(method, typeof(IValidationResult), 1, pairArgs) || Fit(method, typeof(Boolean), 1, pairArgs);
				}
			}
			return false;
		}

		protected override Func<ARGS, IValidationResult> CreateRuleDelegate<ARGS>(MethodInfo method, Object instance, IValidationResult error) {
			if(method.ReturnType == typeof(IValidationResult)) {
				return Parser<ARGS>.StandartParser(method).Parse(method, instance, error);
			}
			if(method.ReturnType == typeof(Boolean)) {
				return Parser<ARGS>.BooleanParser(method).Parse(method, instance, error);
			}
			throw new NotSupportedException();
		}
		
		static class Parser<ARGS> {
			/// <summary>
			/// Initialised once per closed `ARGS`. A non-Pair `ARGS` makes `GetArgs` throw, which
			/// surfaces as `TypeInitializationException` on first use.
			/// </summary>
			static Type[] args = GetArgs();
			private static IParser<ARGS> GetParser(MethodInfo method, Type parserTypeDef) {
				// For example, `ARGS` `Pair<A, B>` and a method whose first parameter is M gives
				// `StandartParser<Pair<A, B>, A, B, M>`.
				var type = parserTypeDef.MakeGenericType(typeof(ARGS), args[0], args[1], method.GetParameters()[0].ParameterType);
				return (IParser<ARGS>)Activator.CreateInstance(type);
			}
			static Type[] GetArgs() {
				var t = typeof(ARGS);
				if (t.IsGenericType) {
					var openGenericType = t.GetGenericTypeDefinition();
					if (openGenericType == typeof(Pair<,>) || openGenericType == typeof(Pair<,>)) {
						return t.GetGenericArguments();
					}
				}
				throw new NotSupportedException();
			}
			public static IParser<ARGS> StandartParser(MethodInfo method) {
				return GetParser(method, typeof(StandartParser<,,,>));
			}

			public static IParser<ARGS> BooleanParser(MethodInfo method) {
				return GetParser(method, typeof(BooleanParser<,,,>));
			}
		}

		class StandartParser<ARGS, T1, T2, M1> : IParser<ARGS> where ARGS : Pair<T1, T2> {
			public Func<ARGS, IValidationResult> Parse(MethodInfo method, Object instance, IValidationResult error) {
				// A value-type Item2 that needs boxing can't be bound, so it is passed through reflection.
				Func<M1, T2, IValidationResult> validate = (x, y) => (IValidationResult)method.Invoke(instance, new object[] { x, y });
				if (!typeof(T2).IsValueType || method.GetParameters()[1].ParameterType == typeof(T2))
					validate = (Func<M1, T2, IValidationResult>)Delegate.CreateDelegate(typeof(Func<M1, T2, IValidationResult>), instance, method);
				// An `Item1` that is not an M1 yields Skip rather than an error. A null `Item1`
				// fails the `is` test but is still passed when M1 is a reference type.
				return args => args.Item1 is M1 || (!typeof(M1).IsValueType && ReferenceEquals(args.Item1, null))
							? validate((M1)(Object)args.Item1, args.Item2) : ValidationResult.Skip;
			}
		}

		class BooleanParser<ARGS, T1, T2, M1> : IParser<ARGS> where ARGS : Pair<T1, T2> {
			public Func<ARGS, IValidationResult> Parse(MethodInfo method, Object instance, IValidationResult error) {
				Func<M1, T2, bool> validate = (x, y) => (bool)method.Invoke(instance, new object[] { x, y });
				if (!typeof(T2).IsValueType || method.GetParameters()[1].ParameterType == typeof(T2))
					validate = (Func<M1, T2, bool>)Delegate.CreateDelegate(typeof (Func<M1, T2, bool>), instance, method);
				// Here a null `Item1` fails the `is` test and yields Skip; a false result maps to
				// the supplied error.
				return args => args.Item1 is M1
					? validate((M1)(Object)args.Item1, args.Item2) ? ValidationResult.Valid : error
					: ValidationResult.Skip;
			}
		}

		interface IParser<ARGS> {
			Func<ARGS, IValidationResult> Parse (MethodInfo method, Object instance, IValidationResult error);
		}
	}
}
