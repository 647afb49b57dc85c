using System.Linq;

namespace SolmeTix.Validation
{
	/// <summary>
	/// Defines basic methods common for all rule types.
	/// </summary>
    public abstract class Rule<T> : IRule<T>
    {
        /// <summary>
        /// This shared rule cannot be disabled, because its Enabled setter ignores assignments.
        /// </summary>
        public static readonly IRule<T> AlwaysValid = new AlwaysValidRule();

        private class AlwaysValidRule : IRule<T>
        {
            public IValidationResult Validate(T actionArgs)
            {
                return ValidationResult.Valid;
            }

            public IValidationResult Validate(object actionArgs)
            {
                return ValidationResult.Valid;
            }

            public string Name
            {
                get { return "Always valid rule"; }
            }

            public bool Enabled { get { return true; } set { } }

        }

        /// <summary>
        /// Rules start enabled.
        /// </summary>
        public Rule()
        {
            Enabled = true;
        }

		/// <summary>
		/// Name of the rule
		/// </summary>
		public virtual string Name { get; set; }
        public virtual bool Enabled { get; set; }

    	/// <summary>
		/// Executes validation by specified arguments.
		/// </summary>
		/// <param name="actionArgs">Validation arguments.</param>
		/// <returns>Validation issues.</returns>
		public IValidationResult Validate(T actionArgs)
        {
            // A disabled rule never calls DoValidate and always reports Valid.
            if (Enabled)
				return DoValidate(actionArgs);
            else
                return ValidationResult.Valid;
		}

        IValidationResult IValidatable.Validate(object actionArgs)
        {
            // An untyped argument is converted to T before the enabled check and DoValidate.
            return this.Validate(System.SystemUtils.Cast<T>(actionArgs));
        }

		/// <summary>
		/// Performs actual validation.
		/// </summary>
		/// <param name="actionArgs">Validation arguments.</param>
		/// <returns>Validation issues.</returns>
        protected abstract IValidationResult DoValidate(T actionArgs);
    
    }

    /// <summary>
    /// Base class for simple validation rules which do not imply any actions interactions
    /// </summary>
    public abstract class Rule : Rule<object>, IRule, IValidatable
    {
        protected Rule()
        {
        }

        /// <summary>
        /// Because T is object here, untyped calls go straight to Validate without conversion.
        /// </summary>
        IValidationResult IValidatable.Validate(object actionArgs)
        {
            return this.Validate(actionArgs);
        }
    }
}
