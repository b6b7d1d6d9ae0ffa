// Stand-in for the SaveGame class of the SaveGamePro asset: each key is one JSON file,
// <Application.persistentDataPath>/SaveGame/<key>.json (a '/' in a key makes a folder), written by a
// small reflection-based serializer of public fields; an ISavable value goes through its OnWrite and
// OnRead.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json.Nodes;
using BayatGames.SaveGamePro.Serialization;
using UnityEngine;

namespace BayatGames.SaveGamePro
{
    /// <summary>
    /// Saves and loads values by key.
    /// </summary>
    public static class SaveGame
    {
        /// <summary>
        /// The folder under Application.persistentDataPath that holds the saves, so DeleteAll
        /// leaves the engine's other files (PlayerPrefs) alone.
        /// </summary>
        private const string FolderName = "SaveGame";

        /// <summary>
        /// Writes the value to the key's file, replacing what was there.
        /// </summary>
        public static void Save<T>(string key, T value)
        {
            string path = GetPath(key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            JsonNode node = ToNode(value);
            File.WriteAllText(path, node == null ? "null" : node.ToJsonString());
        }

        /// <summary>
        /// Reads the key's value, or returns defaultValue when the key was never saved.
        /// </summary>
        public static T Load<T>(string key, T defaultValue)
        {
            string path = GetPath(key);
            if (!File.Exists(path))
            {
                return defaultValue;
            }
            return (T)FromNode(JsonNode.Parse(File.ReadAllText(path)), typeof(T));
        }

        public static bool Exists(string key)
        {
            return File.Exists(GetPath(key));
        }

        /// <summary>
        /// Deletes every saved key.
        /// </summary>
        public static void DeleteAll()
        {
            string folder = Path.Combine(Application.persistentDataPath, FolderName);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        private static string GetPath(string key)
        {
            return Path.Combine(Application.persistentDataPath, FolderName, key + ".json");
        }

        private static JsonNode ToNode(object value)
        {
            if (value == null)
            {
                return null;
            }
            Type type = value.GetType();
            if (value is ISavable)
            {
                Writer writer = new Writer();
                ((ISavable)value).OnWrite(writer);
                return writer.Items;
            }
            if (value is bool)
            {
                return JsonValue.Create((bool)value);
            }
            if (IsText(type))
            {
                return JsonValue.Create(ToText(value));
            }
            if (value is IDictionary)
            {
                JsonObject entries = new JsonObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    entries[ToText(entry.Key)] = ToNode(entry.Value);
                }
                return entries;
            }
            if (value is IList)
            {
                // Arrays.
                JsonArray items = new JsonArray();
                foreach (object item in (IList)value)
                {
                    items.Add(ToNode(item));
                }
                return items;
            }
            JsonObject fields = new JsonObject();
            foreach (FieldInfo field in SavedFields(type))
            {
                fields[field.Name] = ToNode(field.GetValue(value));
            }
            return fields;
        }

        private static object FromNode(JsonNode node, Type type)
        {
            if (node == null)
            {
                return null;
            }
            if (typeof(ISavable).IsAssignableFrom(type))
            {
                ISavable savable = (ISavable)Activator.CreateInstance(type, true);
                savable.OnRead(new Reader(node.AsArray()));
                return savable;
            }
            if (type == typeof(bool))
            {
                return node.GetValue<bool>();
            }
            if (IsText(type))
            {
                return FromText(node.GetValue<string>(), type);
            }
            if (type.IsArray)
            {
                JsonArray items = node.AsArray();
                Type elementType = type.GetElementType();
                Array array = Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(FromNode(items[i], elementType), i);
                }
                return array;
            }
            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                Type[] args = type.GetGenericArguments();
                IDictionary dict = (IDictionary)Activator.CreateInstance(type, true);
                foreach (KeyValuePair<string, JsonNode> entry in node.AsObject())
                {
                    dict.Add(FromText(entry.Key, args[0]), FromNode(entry.Value, args[1]));
                }
                return dict;
            }
            // Fields missing from the file keep what the constructor gave them.
            object obj = Activator.CreateInstance(type, true);
            JsonObject fields = node.AsObject();
            foreach (FieldInfo field in SavedFields(type))
            {
                JsonNode fieldNode;
                if (fields.TryGetPropertyValue(field.Name, out fieldNode))
                {
                    field.SetValue(obj, FromNode(fieldNode, field.FieldType));
                }
            }
            return obj;
        }

        /// <summary>
        /// Strings, enums and numbers are kept as text (numbers in the invariant culture, floats
        /// as "R"), which also serves as a dictionary key.
        /// </summary>
        private static bool IsText(Type type)
        {
            return type == typeof(string) || type.IsEnum || type.IsPrimitive;
        }

        private static string ToText(object value)
        {
            if (value is float)
            {
                return ((float)value).ToString("R", CultureInfo.InvariantCulture);
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object FromText(string text, Type type)
        {
            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Public instance fields of the type and its base types.
        /// </summary>
        private static IEnumerable<FieldInfo> SavedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                FieldInfo[] fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public
                                                 | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                foreach (FieldInfo field in fields)
                {
                    if (field.IsPublic)
                    {
                        yield return field;
                    }
                }
            }
        }

        /// <summary>
        /// Collects what an ISavable writes, in order.
        /// </summary>
        private class Writer : ISaveGameWriter
        {
            public readonly JsonArray Items = new JsonArray();

            public void Write<T>(T value)
            {
                Items.Add(ToNode(value));
            }
        }

        /// <summary>
        /// Hands an ISavable back what it wrote, in order.
        /// </summary>
        private class Reader : ISaveGameReader
        {
            private readonly JsonArray _items;
            private int _next;

            public Reader(JsonArray items)
            {
                _items = items;
            }

            public T Read<T>()
            {
                return (T)FromNode(_items[_next++], typeof(T));
            }
        }
    }
}
