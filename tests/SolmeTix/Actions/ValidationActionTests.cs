using System;
using System.Linq;
using SolmeTix;
using SolmeTix.Actions;
using SolmeTix.Actions.PropertyAccess;
using SolmeTix.Aspects;
using SolmeTix.Validation;
using Xunit;

namespace Tests.SolmeTix.Actions
{
    public class Account
    {
        static readonly Property<Account, int> BalanceProperty = new Property<Account, int>(o => o.balance, (o, v) => o.balance = v, "Balance");
        internal int balance;
        public int Balance { get { return BalanceProperty.GetValue(this); } set { BalanceProperty.SetValue(this, value); } }
    }

    public class AccountRules : SetPropertyRules.Container<Account>
    {
        public AccountRules() : base(x => x.Balance) { }

        [ValidationRule]
        IValidationResult NotNegative(int value)
        {
            return value < 0 ? ValidationResult.Exception<ArgumentException>("отрицательный остаток") : ValidationResult.Valid;
        }

        [ValidationRule]
        IValidationResult AtMostAThousand(IComparable value)
        {
            return value.CompareTo(1000) > 0 ? ValidationResult.Exception<ArgumentException>("больше тысячи") : ValidationResult.Valid;
        }
    }

    [Collection(SolmeTixCollection.Name)]
    public class ValidationActionTests
    {
        [Fact]
        public void RulesReachTheActionAndRefuseABadSet()
        {
            var container = Type<IServiceContainer>.GetInstance();
            var saved = ServiceLocator.Current.GetInstance<IRuleSetProvider>();
            container.RegisterInstance<IRuleSetProvider>(new RuleSetProvider());
            try
            {
                var a = new Account();
                var action = ActionManager.GetAction<ISetPropertyAction<Account, int>>("Balance");
                Assert.Equal("отрицательный остаток", Assert.Throws<ArgumentException>(() => a.Balance = -1).Message);
                Assert.Equal(0, a.Balance);
                Assert.Equal("больше тысячи", Assert.Throws<ArgumentException>(() => a.Balance = 1001).Message);
                action.Validator.AddRule(new DynamicRule<int>(x => x != 13, "13", typeof(InvalidOperationException), ErrorLevel.Exception));
                Assert.False(action.Validator.Validate(new SetPropertyActionArgs<Account, int>(a, 13), ExceptionAction.Cancel).IsValid);
                Assert.Throws<InvalidOperationException>(() => a.Balance = 13);
                a.Balance = 5;
                Assert.Equal(5, a.Balance);
                Assert.True(a.Validate().IsValid);
                a.balance = -1;
                Assert.Equal(new[] { "Balance" }, a.Validate().PropertyValidationResults.Select(r => r.PropertyName));
            }
            finally { container.RegisterInstance(saved); }
        }
    }
}
