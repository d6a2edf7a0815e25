using System;
using System.Collections.Generic;

/// <summary>
/// Marks a class that saves itself through EzSaverExtension.
/// </summary>
public interface IEzSaver
{
}

/// <summary>
/// A dictionary whose every access holds its lock, so the save workers and the game can share it.
/// </summary>
public class SafeDictionary<K, V>
{
    Dictionary<K, V> m_Dict;
    readonly object m_Lock = new object();

    public SafeDictionary()
    {
        m_Dict = new Dictionary<K, V>();
    }

    public SafeDictionary(Dictionary<K, V> dict)
    {
        m_Dict = dict;
    }

    // A missing key throws KeyNotFoundException.
    public V this[K key]
    {
        get
        {
            lock (m_Lock)
                return m_Dict[key];
        }
        set
        {
            lock (m_Lock)
                m_Dict[key] = value;
        }
    }

    public bool TryGetValue(K key, out V value)
    {
        lock (m_Lock)
            return m_Dict.TryGetValue(key, out value);
    }

    public void DoProccess(Action<Dictionary<K, V>> process)
    {
        lock (m_Lock)
            process(m_Dict);
    }

    // Replaces every entry with those of dict.
    public void AsNewDictionary(Dictionary<K, V> dict)
    {
        lock (m_Lock)
            m_Dict = new Dictionary<K, V>(dict);
    }
}
