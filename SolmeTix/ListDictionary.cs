using System.Collections.Generic;

/// <summary>
/// Dictionary holding a list of values under each key.
/// </summary>
internal class ListDictionary<KEY, VALUE> : Dictionary<KEY, IList<VALUE>>
{
    /// <summary>
    /// Adds the key with an empty list.
    /// </summary>
    public void Add(KEY key)
    {
        base.Add(key, new List<VALUE>());
    }

    /// <summary>
    /// Adds the value to the key's list, adding the key first when it is absent.
    /// </summary>
    public void Add(KEY key, VALUE value)
    {
        IList<VALUE> values;
        if (!TryGetValue(key, out values))
        {
            values = new List<VALUE>();
            base.Add(key, values);
        }
        values.Add(value);
    }
}
