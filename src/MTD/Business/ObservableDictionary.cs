using System.Collections.Generic;

namespace MTD.Business
{
    /// <summary>
    /// The dictionary type the service hands out for the user's towers and enemies; callers
    /// read it as a dictionary.
    /// </summary>
    public class ObservableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
    }
}
