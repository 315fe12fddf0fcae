using System.Collections.Generic;

namespace Allador.Text
{
    /// <summary>
    /// A read-only view over a dictionary that a settings provider loaded.
    /// </summary>
    public class ReadOnlyDictionary<TKey, TValue> : System.Collections.ObjectModel.ReadOnlyDictionary<TKey, TValue>
    {
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }
    }
}
