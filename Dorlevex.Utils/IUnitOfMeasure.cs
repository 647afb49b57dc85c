namespace Dorlevex.Utils
{
    /// <summary>
    /// Represents a unit of measure.
    /// </summary>
    public class UnitOfMeasure : IUnitOfMeasure
    {
        /// <summary>
        /// The unit keeps its gender and three noun forms together. Russian counting needs all of
        /// them: 1 рубль, 2 рубля, 5 рублей.
        /// </summary>
        private readonly GenderNumber _genderNumber;
        private readonly string _nominativeCaseSingular;
        private readonly string _genitiveCaseSingular;
        private readonly string _genitiveCasePlural;
        
        /// <summary>
        /// Initializes a new instance of <see cref="UnitOfMeasure"/> class.
        /// </summary>
        /// <param name="genderNumber">Gender number of the unit.</param>
        /// <param name="nominativeCaseSingular">Notation of the unit in the form of the nominative case and the singular number.</param>
        /// <param name="genitiveCaseSingular">Notation of the unit in the form of the genitive case and the singular number.</param>
        /// <param name="genitiveCasePlural">Notation of the unit in the form of the genitive case and the plural number.</param>
        public UnitOfMeasure(GenderNumber genderNumber, string nominativeCaseSingular, string genitiveCaseSingular, string genitiveCasePlural)
        {
            // Arguments are stored as given, with no null or empty check.
            _genderNumber = genderNumber;
            _nominativeCaseSingular = nominativeCaseSingular;
            _genitiveCaseSingular = genitiveCaseSingular;
            _genitiveCasePlural = genitiveCasePlural;
        }

        /// <summary>
        /// The notations are implemented explicitly, so they can be read only through an
        /// IUnitOfMeasure reference.
        /// </summary>
        string IUnitOfMeasure.NominativeCaseSingular
        {
            get { return _nominativeCaseSingular; }
        }

        string IUnitOfMeasure.GenitiveCaseSingular
        {
            get { return _genitiveCaseSingular; }
        }

        string IUnitOfMeasure.GenitiveCasePlural
        {
            get { return _genitiveCasePlural; }
        }

        GenderNumber IUnitOfMeasure.GenderNumber
        {
            get { return _genderNumber; }
        }
    }


    /// <summary>
    /// Represents a gender or number of a word, usable as a unit of measure without its own notations.
    /// </summary>
    public abstract class GenderNumber : IUnitOfMeasure
    {
        /// <summary>
        /// The masculine gender.
        /// </summary>
        public static readonly GenderNumber Male = new MaleGenderNumber();

        /// <summary>
        /// The female gender.
        /// </summary>
        public static readonly GenderNumber Female = new FemaleGenderNumber();

        /// <summary>
        /// The neuter gender.
        /// </summary>
        public static readonly GenderNumber Neuter = new NeuterGenderNumber();

        /// <summary>
        /// The plural.
        /// </summary>
        public static readonly GenderNumber Plural = new PluralGenderNumber();

        /// <summary>
        /// Returns the form of the given word that agrees with this gender or number. Each private
        /// subclass below reads exactly one of the word's four forms.
        /// </summary>
        internal abstract string GetNotation(IVariableGender word);

        /// <summary>
        /// A bare GenderNumber acts as its own gender, so it can be passed wherever a unit is
        /// expected.
        /// </summary>
        GenderNumber IUnitOfMeasure.GenderNumber
        {
            get { return this; }
        }

        /// <summary>
        /// A GenderNumber has no noun of its own, so all three notations are null. Callers must
        /// allow for null when the unit is a bare gender.
        /// </summary>
        string IUnitOfMeasure.NominativeCaseSingular
        {
            get { return null; }
        }

        string IUnitOfMeasure.GenitiveCaseSingular
        {
            get { return null; }
        }

        string IUnitOfMeasure.GenitiveCasePlural
        {
            get { return null; }
        }


        /// <summary>
        /// These subclasses are nested and private, so their instances are reached only through the
        /// four static fields.
        /// </summary>
        private class MaleGenderNumber : GenderNumber
        {
            internal override string GetNotation(IVariableGender word)
            {
                return word.Male;
            }
        }

        private class FemaleGenderNumber : GenderNumber
        {
            internal override string GetNotation(IVariableGender word)
            {
                return word.Female;
            }
        }

        private class NeuterGenderNumber : GenderNumber
        {
            internal override string GetNotation(IVariableGender word)
            {
                return word.Neuter;
            }
        }

        private class PluralGenderNumber : GenderNumber
        {
            internal override string GetNotation(IVariableGender word)
            {
                return word.Plural;
            }
        }
    }
}
