/*
 * Base for providers that answer requests for one closed generic action type and one key.
 * GetAction needs an exact type match. GetExtraAction also accepts other closed types of the same
 * generic definition and lets the subclass vet their type arguments and pick the action type to
 * build.
 */
using System;

namespace SolmeTix.Actions
{
	internal abstract class GenericActionProvider : IActionProvider
	{
		protected abstract Type ExpectedType
		{
			get;
		}

		private readonly Type _expectedTypeDef;

		public GenericActionProvider()
		{
			// Runs in the base constructor, before derived constructors. ExpectedType must
			// therefore not rely on derived fields and must return a generic type, or
			// GetGenericTypeDefinition throws.
			_expectedTypeDef = ExpectedType.GetGenericTypeDefinition();
		}

		protected abstract bool IsExpectedKey(string key);

		protected abstract IAction BuildAction();

		protected abstract bool IsExpectedExtraAction(Type[] args);

		protected abstract Type GetExtraActionType(Type[] args);

		protected abstract IAction BuildExtraAction(Type actionType);

		#region IActionProvider Members

		public IAction GetAction(Type actionType, string key)
		{
			if (actionType != ExpectedType)
				return null;
			if (!IsExpectedKey(key))
				return null;
			return BuildAction();
		}

		public IAction GetExtraAction(Type actionType, string key)
		{
			if (!actionType.IsGenericType)
				return null;
			if (actionType.GetGenericTypeDefinition() != _expectedTypeDef)
				return null;
			if (!IsExpectedKey(key))
				return null;
			if (actionType == ExpectedType)
				return BuildAction();
			var args = actionType.GetGenericArguments(_expectedTypeDef);
			if (!IsExpectedExtraAction(args))
				return null;
			return BuildExtraAction(GetExtraActionType(args));
		}

		#endregion
	}
}
