/*
 * Maps each key to a list of values, creating lists on demand.
 */
using System.Collections.Generic;

public class MultiValueDictionary<TKey, TValue>
{
    private Dictionary<TKey, List<TValue>> _dic = new Dictionary<TKey, List<TValue>>();

    public IEnumerable<TKey> Keys => _dic.Keys;

    /// <summary>
    /// Reading a missing key stores and returns a new empty list, so ContainsKey is true
    /// afterwards. The returned list is the stored one, so changes to it persist.
    /// </summary>
    public List<TValue> this[TKey key]
    {
        get
        {
            List<TValue> valueList;

            if (!_dic.TryGetValue(key, out valueList))
            {
                valueList = new List<TValue>();
                _dic[key] = valueList;
            }
            return valueList;
        }
    }

    public void Add(TKey key, TValue value)
    {
        List<TValue> valueList;

        if (_dic.TryGetValue(key, out valueList))
        {
            valueList.Add(value);
        }
        else
        {
            valueList = new List<TValue>();
            valueList.Add(value);
            _dic[key] = valueList;
        }
    }

    public void Clear()
    {
        _dic.Clear();
    }

    public bool ContainsKey(TKey key)
    {
        return _dic.ContainsKey(key);
    }

    /// <summary>
    /// Drops the key together with all of its values.
    /// </summary>
    public bool Remove(TKey key)
    {
        return _dic.Remove(key);
    }
}
