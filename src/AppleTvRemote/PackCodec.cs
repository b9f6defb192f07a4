/*
 * Converts between the session's binary property lists and plain .NET values through plist-cil,
 * and searches decoded archives for keys. Serialize turns an OrderedMap tree into bytes.
 * Deserialize turns bytes into dictionaries, lists, scalars and ObjectRef indices. Lookup walks
 * that decoded tree and follows each ObjectRef into the archive's object list, so a caller can
 * reach a value by key names alone. A decoded tree cannot be passed back to Serialize, because
 * ToPlist accepts OrderedMap but not Dictionary.
 */
using System;
using System.Collections.Generic;
using Claunia.PropertyList;

namespace AppleTvRemote
{
    /// <summary>
    /// The keyed-archiver binary property lists of the text-entry session, read and written with
    /// plist-cil.
    /// </summary>
    internal static class PackCodec
    {
        /// <summary>A map that keeps its entries in the order they were put.</summary>
        internal sealed class OrderedMap
        {
            /// <summary>
            /// Kept as a list, not a dictionary, so Put neither replaces nor rejects a repeated
            /// key.
            /// </summary>
            public readonly List<KeyValuePair<string, object>> Entries = new List<KeyValuePair<string, object>>();

            public OrderedMap Put(string key, object value)
            {
                Entries.Add(new KeyValuePair<string, object>(key, value));
                // Returning the map lets puts be chained, as in new OrderedMap().Put("a",
                // 1).Put("b", 2).
                return this;
            }
        }

        /// <summary>A reference into the archive's object list.</summary>
        internal sealed class ObjectRef
        {
            /// <summary>
            /// Zero-based position in the object list. Resolve leaves an ObjectRef unresolved when
            /// this index falls outside that list.
            /// </summary>
            public readonly int Index;

            public ObjectRef(int index)
            {
                Index = index;
            }
        }

        public static byte[] Serialize(OrderedMap map)
        {
            return BinaryPropertyListWriter.WriteToArray(ToPlist(map));
        }

        /// <summary>
        /// Gives maps as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, data as
        /// byte[], strings, numbers (long, double, bool) and references as ObjectRef.
        /// </summary>
        public static object Deserialize(byte[] bytes)
        {
            return FromPlist(PropertyListParser.Parse(bytes));
        }

        /// <summary>
        /// Finds each key in turn, depth first from where the previous key was found, through
        /// maps, lists and references resolved against the archive's object list (the list held
        /// in the root map). Gives the last key's value, or null where a key is missing.
        /// </summary>
        public static object Lookup(object root, string[] keys)
        {
            // The object list is the first list-valued entry of the root map in enumeration order.
            // If there is none, objects stays null and no reference is ever resolved.
            List<object> objects = null;
            Dictionary<string, object> rootMap = root as Dictionary<string, object>;
            if (rootMap != null)
            {
                foreach (object value in rootMap.Values)
                {
                    objects = value as List<object>;
                    if (objects != null)
                    {
                        break;
                    }
                }
            }
            object current = root;
            // Each key is searched only below the previous match, so {"a","b"} finds "b" somewhere
            // inside the value of "a". An empty key array returns root unchanged.
            foreach (string key in keys)
            {
                // A fresh seen-set for each key lets nodes visited while finding one key be
                // searched again for the next.
                current = Find(current, key, objects, new HashSet<object>(ReferenceEqualityComparer.Instance));
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        private static object Find(object node, string key, List<object> objects, HashSet<object> seen)
        {
            node = Resolve(node, objects);
            // The set compares by reference, so references that lead back to an earlier node end
            // the branch with null instead of recursing forever.
            if (node == null || !seen.Add(node))
            {
                return null;
            }
            Dictionary<string, object> map = node as Dictionary<string, object>;
            IEnumerable<object> children = node as List<object>;
            if (map != null)
            {
                object value;
                if (map.TryGetValue(key, out value))
                {
                    // A direct match in this map wins over any deeper one. Only when the key is
                    // absent are the map's values searched, in enumeration order.
                    return Resolve(value, objects);
                }
                children = map.Values;
            }
            if (children != null)
            {
                foreach (object child in children)
                {
                    object found = Find(child, key, objects, seen);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        private static object Resolve(object value, List<object> objects)
        {
            ObjectRef reference = value as ObjectRef;
            if (reference != null && objects != null && reference.Index >= 0 && reference.Index < objects.Count)
            {
                return objects[reference.Index];
            }
            return value;
        }

        private static NSObject ToPlist(object value)
        {
            OrderedMap map = value as OrderedMap;
            if (map != null)
            {
                NSDictionary dictionary = new NSDictionary();
                foreach (KeyValuePair<string, object> entry in map.Entries)
                {
                    dictionary.Add(entry.Key, ToPlist(entry.Value));
                }
                return dictionary;
            }
            List<object> list = value as List<object>;
            if (list != null)
            {
                NSArray array = new NSArray(list.Count);
                foreach (object item in list)
                {
                    array.Add(ToPlist(item));
                }
                return array;
            }
            ObjectRef reference = value as ObjectRef;
            if (reference != null)
            {
                // A reference is written as a plist UID that holds its index.
                return new UID((ulong)reference.Index);
            }
            // Both int and long pass. Any other type throws, including null, float and a decoded
            // Dictionary.
            if (value is byte[] || value is string || value is int || value is long || value is double || value is bool)
            {
                return NSObject.Wrap(value);
            }
            throw new ArgumentException("no property-list form for " + (value == null ? "null" : value.GetType().Name));
        }

        private static object FromPlist(NSObject value)
        {
            NSDictionary dictionary = value as NSDictionary;
            if (dictionary != null)
            {
                Dictionary<string, object> map = new Dictionary<string, object>();
                foreach (KeyValuePair<string, NSObject> entry in dictionary)
                {
                    map[entry.Key] = FromPlist(entry.Value);
                }
                return map;
            }
            NSArray array = value as NSArray;
            if (array != null)
            {
                List<object> list = new List<object>();
                foreach (NSObject item in array)
                {
                    list.Add(FromPlist(item));
                }
                return list;
            }
            UID uid = value as UID;
            if (uid != null)
            {
                // UIDs come back as ObjectRef so that Lookup can resolve them against the object
                // list.
                return new ObjectRef((int)uid.ToUInt64());
            }
            NSNumber number = value as NSNumber;
            if (number != null)
            {
                // Booleans are tested first so that true or false is not read as 1 or 0. Integers
                // become long, for example 7 becomes 7L, and every other number becomes double.
                return number.isBoolean() ? (object)number.ToBool() : number.isInteger() ? (object)number.ToLong() : number.ToDouble();
            }
            // Remaining types, such as strings and data, are converted by plist-cil's own
            // ToObject.
            return value == null ? null : value.ToObject();
        }
    }
}
