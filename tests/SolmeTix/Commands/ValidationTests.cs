using System;
using System.Linq;
using SolmeTix;
using SolmeTix.Actions;
using SolmeTix.Utils;
using SolmeTix.Validation;
using Xunit;

namespace Tests.SolmeTix.Commands
{
    [Collection(SolmeTixCollection.Name)]
    public class ValidationTests
    {
        /// <summary>
        /// Registers the working rule-set provider in the bootstrapped container, as an
        /// application does in ConfigureServiceContainer, and puts the previous one back.
        /// </summary>
        static void WithWorkingRules(Action test)
        {
            var container = Type<IServiceContainer>.GetInstance();
            var saved = ServiceLocator.GetInstance<IRuleSetProvider>();
            container.RegisterInstance<IRuleSetProvider>(new RuleSetProvider());
            try { test(); }
            finally { container.RegisterInstance(saved); }
        }

        static DynamicRule<int> Positive()
        {
            return new DynamicRule<int>(x => x > 0, "must be positive", typeof(InvalidOperationException), ErrorLevel.Exception);
        }

        [Fact]
        public void ResultsCombineInOrderAndThrowTheException()
        {
            var warning = ValidationResult.Error("w", ErrorLevel.Warning, null);
            var all = ValidationResult.Combine(ValidationResult.Valid, ValidationResult.Notification("n"), warning,
                ValidationResult.Skip, ValidationResult.Exception<InvalidOperationException>("e"));

            Assert.True(ValidationResult.IsValid(ValidationResult.Skip));
            Assert.False(all.IsValid);
            Assert.Equal(new[] { "n", "w", "e" }, all.Errors.Select(x => x.ErrorText));
            Assert.False(warning.IsException());
            Assert.True(all.IsException());
            Assert.Equal("e", Assert.Throws<InvalidOperationException>(() => all.Errors.Throw()).Message);
        }

        [Theory]
        [InlineData(typeof(InvalidOperationException))]
        [InlineData(typeof(ArgumentNullException))]
        public void ErrorBuildsGivenExceptionWithItsText(Type exceptionType)
        {
            var error = ValidationResult.Error("bad", ErrorLevel.Exception, exceptionType).Errors.Single();

            Assert.IsType(exceptionType, error.GetException());
            Assert.Equal("bad", error.ErrorText);
        }

        class Even : Rule<int>
        {
            protected override IValidationResult DoValidate(int actionArgs)
            {
                return actionArgs % 2 == 0 ? ValidationResult.Valid : ValidationResult.Warning("odd");
            }
        }

        class NotSeven : Rule
        {
            protected override IValidationResult DoValidate(object actionArgs)
            {
                return Equals(actionArgs, 7) ? ValidationResult.Notification("seven") : ValidationResult.Valid;
            }
        }

        [Fact]
        public void RulesCheckThrowAndCanBeDisabled()
        {
            var positive = Positive();
            Assert.True(positive.IsValid(5));
            Assert.False(positive.IsValid(-1));
            Assert.Equal("must be positive", Assert.Throws<InvalidOperationException>(() => positive.ValidateAndThrow(-1)).Message);
            positive.Enabled = false;
            Assert.True(positive.IsValid(-1));

            var even = new Even();
            Assert.False(((IValidatable)even).Validate(3).IsValid);
            even.ValidateAndThrow(3);
        }

        [Fact]
        public void RuleSetKeepsRulesAndCombinesEnabledOnes()
        {
            var set = new RuleSetProvider().CreateRuleSet<int>();
            var even = new Even();
            Assert.Same(set, set.RegisterRule(Positive()).RegisterRule(even));
            Assert.Same(set, ((IRuleSet)set).RegisterRule(new NotSeven()));
            Assert.Equal(2, set.Rules.Count());
            Assert.Equal(3, ((IRuleSet)set).Rules.Count());

            Assert.True(set.IsValid(4));
            Assert.Equal(new[] { "odd", "seven" }, set.Validate(7).Errors.Select(x => x.ErrorText));
            Assert.Equal(new[] { "must be positive", "odd" }, set.Validate(-1).Errors.Select(x => x.ErrorText));
            Assert.Throws<InvalidOperationException>(() => set.ValidateAndThrow(-2));
            even.Enabled = false;
            Assert.Equal(new[] { "seven" }, set.Validate(7).Errors.Select(x => x.ErrorText));
        }

        public class OrderRules
        {
            [ValidationRule(ErrorText = "пусто", ExceptionType = typeof(InvalidOperationException))]
            static bool NotEmpty(string s) { return !string.IsNullOrEmpty(s); }

            [ValidationRule(RuleSet = "strict")]
            public IValidationResult Short(string s) { return s.Length < 5 ? ValidationResult.Valid : ValidationResult.Warning("long"); }

            [ValidationRule(ErrorText = "qty")]
            static bool Quantity(object order, int qty) { return qty > 0; }
        }

        [Fact]
        public void ParserTurnsRuleMethodsIntoRuleSets()
        {
            WithWorkingRules(() =>
            {
                var parser = Type<IValidationContainerParser>.GetInstance();

                var byType = parser.Parse<string>(typeof(OrderRules), null);
                Assert.Equal("пусто", Assert.Throws<InvalidOperationException>(() => byType.ValidateAndThrow("")).Message);
                Assert.True(byType.IsValid("toolong"));

                var strict = parser.Parse<string>(new OrderRules(), "strict");
                Assert.Equal("long", strict.Validate("toolong").Errors.Single().ErrorText);

                var pairs = parser.Parse<Pair<object, int>>(typeof(OrderRules), null);
                Assert.False(pairs.IsValid(new Pair<object, int>(new object(), 0)));
                Assert.True(pairs.IsValid(new Pair<object, int>(new object(), 1)));
            });
        }

        [Fact]
        public void SkipScopesTurnValidationOffAndRestore()
        {
            WithWorkingRules(() =>
            {
                var validator = Type<IActionValidator>.GetInstance();
                validator.AddRule(Positive());
                Assert.Throws<InvalidOperationException>(() => validator.Validate(-1, ExceptionAction.Default));
                using (Validator.Skip())
                {
                    using (Validator.Skip()) { }
                    Assert.True(validator.Validate(-1, ExceptionAction.Default).IsValid);
                }
                Assert.Throws<InvalidOperationException>(() => validator.Validate(-1, ExceptionAction.Default));
            });
        }
    }
}
