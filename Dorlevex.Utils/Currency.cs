namespace Dorlevex.Utils
{
    /// <summary>
    /// Represent currency with a basic part and a fractional part of a currency.
    /// </summary>
    public class Currency
    {
        /// <summary>
        /// The Russian currency "Rouble".
        /// </summary>
        public static readonly Currency Rouble = new Currency(
            new UnitOfMeasure(GenderNumber.Male, "рубль", "рубля", "рублей"),
            new UnitOfMeasure(GenderNumber.Female, "копейка", "копейки", "копеек"));

        /// <summary>
        /// The USA currency "Dollar".
        /// </summary>
        public static readonly Currency Dollar = new Currency(
            new UnitOfMeasure(GenderNumber.Male, "доллар США", "доллара США", "долларов США"),
            new UnitOfMeasure(GenderNumber.Male, "цент", "цента", "центов"));

        /// <summary>
        /// The EU currency "Euro".
        /// </summary>
        public static readonly Currency Euro = new Currency(
            new UnitOfMeasure(GenderNumber.Male, "евро", "евро", "евро"),
            new UnitOfMeasure(GenderNumber.Male, "цент", "цента", "центов"));

        /// <summary>
        /// Both parts are fixed at construction, so the shared static currencies cannot be changed.
        /// In Rouble the fractional part is feminine (копейка) while the basic part is masculine.
        /// In Euro all three forms are "евро" because the word does not decline.
        /// </summary>
        private readonly IUnitOfMeasure _basicCurrencyPart;
        private readonly IUnitOfMeasure _fractionalCurrencyPart;

        /// <summary>
        /// Initializes a new instance of <see cref="Currency"/> class.
        /// </summary>
        /// <param name="basicCurrencyPart">An object of the <see cref="IUnitOfMeasure"/> which represent a basic part of a currency.</param>
        /// <param name="fractionalCurrencyPart">An object of the <see cref="IUnitOfMeasure"/> which represent a fractional part of a currency.</param>
        public Currency(IUnitOfMeasure basicCurrencyPart, IUnitOfMeasure fractionalCurrencyPart)
        {
            // Neither part is checked for null here.
            _basicCurrencyPart = basicCurrencyPart;
            _fractionalCurrencyPart = fractionalCurrencyPart;
        }

        /// <summary>
        /// An object of the <see cref="IUnitOfMeasure"/> which represent a basic part of a currency.
        /// </summary>
        public IUnitOfMeasure BasicCurrencyPart
        {
            get { return _basicCurrencyPart; }
        }

        /// <summary>
        /// An object of the <see cref="IUnitOfMeasure"/> which represent a fractional part of a currency.
        /// </summary>
        public IUnitOfMeasure FractionalCurrencyPart
        {
            get { return _fractionalCurrencyPart; }
        }

        /// <summary>
        /// Gets spelled-out value of current currency.
        /// </summary>
        /// <param name="value">The value of the currency.</param>
        /// <returns>The spelled-out value of current currency.</returns>
        public string SpelledOut(decimal value)
        {
            // All spelling is delegated to ValueSpeller, which receives this currency for its unit
            // forms and genders.
            return ValueSpeller.SpelledOut(value, this);
        }

        /// <summary>
        /// Gets spelled-out value of current currency.
        /// </summary>
        /// <param name="value">The value of the currency.</param>
        /// <returns>The spelled-out value of current currency.</returns>
        public string SpelledOut(double value)
        {
            return ValueSpeller.SpelledOut(value, this);
        }

        /// <summary>
        /// Gets spelled-out value of current currency.
        /// </summary>
        /// <param name="value">The value of the currency.</param>
        /// <param name="capitalLetterStrategy">Strategy for choosing about capital or lowercase letters for the first word of the value.</param>
        /// <returns>The spelled-out value of current currency.</returns>
        public string SpelledOut(decimal value, CapitalLetterStrategy capitalLetterStrategy)
        {
            // The strategy is passed on unchanged.
            return ValueSpeller.SpelledOut(value, this, capitalLetterStrategy);
        }

        /// <summary>
        /// Gets spelled-out value of current currency.
        /// </summary>
        /// <param name="value">The value of the currency.</param>
        /// <param name="capitalLetterStrategy">Strategy for choosing about capital or lowercase letters for the first word of the value.</param>
        /// <returns>The spelled-out value of current currency.</returns>
        public string SpelledOut(double value, CapitalLetterStrategy capitalLetterStrategy)
        {
            return ValueSpeller.SpelledOut(value, this, capitalLetterStrategy);
        }
    }
}
