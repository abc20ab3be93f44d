/*
 * Keeps an ordered list of string key/value pairs on a component and searches it linearly by exact
 * key. Find is the shared lookup behind GetValue and HasField and returns the first match, so if
 * the serialized list is edited to hold a repeated key, only the earliest entry is seen.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicFields : MonoBehaviour
{
    [System.Serializable]
    public class Field
    {
        public string Key;
        public string Value;
        public Field(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }

    [SerializeField]
    public List<Field> _fields = new List<Field>();

    public string GetValue(string key)
    {
        Field field = Find(key);
        // Returns null both for a missing key and for a field whose Value is null; HasField tells
        // the two apart.
        if (field != null) return field.Value;
        return null;
    }

    public bool HasField(string key)
    {
        Field field = Find(key);
        return (field == null) ? false : true;
    }

    /// <summary>
    /// A field whose key already exists is dropped silently, so the first value stays.
    /// </summary>
    public void AddField(Field field)
    {
        foreach (Field item in _fields)
        {
            if (item.Key == field.Key) return;
        }
        _fields.Add(field);
    }

    public Field Find(string key)
    {
        for (int cnt = 0; cnt < _fields.Count; ++cnt)
        {
            if (_fields[cnt].Key == key) return _fields[cnt];
        }
        return null;
    }

    public Field this[int i]
    {
        get { return _fields[i]; }
    }

    /// <summary>
    /// Removes only the first entry with this key; a missing key leaves the list unchanged.
    /// </summary>
    public void Remove(string key)
    {
        for (int i = 0; i < _fields.Count; ++i)
        {
            if (_fields[i].Key == key)
            {
                _fields.RemoveAt(i);
                break;
            }
        }

    }

    public void Remove(int index)
    {
        _fields.RemoveAt(index);
    }

    public int Count
    {
        get { return _fields.Count; }
    }

}
