/*
 * Converts a member value on load and again on save, given the owning entity, with StorageType
 * naming the stored form.
 */
using System;

namespace SolmeTix.Entities.Mappings
{
    public interface IMemberTypeConverter
    {
        object ConvertWhenLoad(object entity, object loadedValue);
        object ConvertWhenSave(object entity, object savingValue);

        Type StorageType { get; }
    }
}
