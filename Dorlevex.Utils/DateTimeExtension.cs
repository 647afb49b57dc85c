namespace Dorlevex.Utils
{
    public interface IUnitOfMeasure
    {
        string NominativeCaseSingular { get; }

        string GenitiveCaseSingular { get; }

        string GenitiveCasePlural { get; }

        GenderNumber GenderNumber { get; }
    }

    interface IVariableGender
    {
        string Male { get; }

        string Female { get; }

        string Neuter { get; }

        string Plural { get; }
    }
}
