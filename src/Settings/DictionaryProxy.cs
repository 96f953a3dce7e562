/*
 * Lets a dictionary be stored with XmlSerializer, which cannot handle IDictionary, by exposing it
 * as a list of key/value pairs. On save, KeysAndValues is rebuilt from Original. On load, the
 * serializer fills the list, and the first read of Original turns it into a dictionary.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Sydalin.DAM.Core.Settings
{
    public class DictionaryProxy<K, V>
    {
        private readonly object _syncRoot = new object();
        private IDictionary<K, V> _original;

        private Collection<KeyAndValue> _list;

        public DictionaryProxy(IDictionary<K, V> original)
        {
            Original = original;
        }

        public DictionaryProxy()
        {
        }

        [XmlIgnore]
        public IDictionary<K, V> Original
        {
            get
            {
                if (_original == null)
                {
                    // The null check sits outside the lock, so two threads can both rebuild; the
                    // last assignment wins.
                    lock (_syncRoot) 
                    { 
                        _original = ToDictionary(); 
                    }
                }

                return _original;
            }
            set { _original = value; }
        }

        [XmlElement]
        public Collection<KeyAndValue> KeysAndValues
        {
            get
            {
                if (_list == null)
                {
                    _list = new Collection<KeyAndValue>();
                }

                // With no dictionary yet, the raw list is returned so deserialization can fill it.
                if (_original == null)
                {
                    return _list;
                }

                // Each read rebuilds the list from Original, so edits to the returned list are
                // lost.
                _list.Clear();
                foreach (var kvPair in Original)
                {
                    _list.Add(new KeyAndValue
                    {
                        Key = kvPair.Key,
                        Value = kvPair.Value
                    });
                }

                return _list;
            }
        }



        public Dictionary<K, V> ToDictionary()
        {
            // Duplicate keys in the list make this throw ArgumentException.
            return KeysAndValues.ToDictionary(key => key.Key, value => value.Value);
        }


        public class KeyAndValue
        {
            public K Key { get; set; }

            public V Value { get; set; }
        }
    }
}
