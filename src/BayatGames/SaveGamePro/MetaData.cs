namespace BayatGames.SaveGamePro
{
    using BayatGames.SaveGamePro.Serialization;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// A collection of values and classes that supports serialization and deserialization.
    /// How data is being serialize will depend on the implementation of <see cref="ISaveGameWriter"/>.
    /// </summary>
    public class MetaData : ISavable
    {

        #region Variables

        /// <summary>
        /// The metadata dictionary.
        /// </summary>
        protected Dictionary<string, string> data = new Dictionary<string, string>();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        public MetaData()
        {
            this.data = new Dictionary<string, string>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Checks if there is an item with the specified key.
        /// </summary>
        /// <returns><c>true</c>If the key exists, <c>false</c> otherwise.</returns>
        /// <param name="key">Key.</param>
        public bool Has (string key)
        {
            // Has re-creates a null dictionary before looking up. Get and Set do not.
            if (this.data == null)
            {
                this.data = new Dictionary<string, string>();
            }
            return this.data.ContainsKey (key);
        }

        /// <summary>
        /// Gets the the item with the specified key.
        /// </summary>
        /// <typeparam name="T">The type of the item to get.</typeparam>
        /// <param name="key">The key to get the item.</param>
        /// <returns></returns>
        public T Get<T> (string key)
        {
            string temp;
            // A missing key leaves temp null. ChangeType then returns null for reference types and
            // throws InvalidCastException for value types such as int.
            data.TryGetValue (key, out temp);
            // Values round-trip as strings under the current culture. Example: Set("lv", 5) stores
            // "5" and Get<int>("lv") returns 5.
            return (T)Convert.ChangeType (temp, typeof(T));
        }

        /// <summary>
        /// Adds the item with the specified key.
        /// </summary>
        /// <param name="key">The key to set the item.</param>
        /// <param name="value">The value to set the item.</param>
        public void Set (string key, object value)
        {
            // A null value throws here, because ToString is called on it.
            string temp = value.ToString ();
            // Setting an existing key overwrites it instead of adding a duplicate.
            if (data.ContainsKey (key))
            {
                this.data[key] = temp;
            }
            else
            {
                this.data.Add (key, temp);
            }
        }

        #endregion

        #region ISavable

        /// <summary>
        /// Occurs when the game data is being saved.
        /// </summary>
        /// <param name="writer">ISaveGameWriter.</param>
        public void OnWrite (Serialization.ISaveGameWriter writer)
        {
            // The whole dictionary is written as one entry.
            writer.Write (this.data);
        }

        /// <summary>
        /// Occurs when the game data is being loaded.
        /// </summary>
        /// <param name="reader">ISaveGameReader.</param>
        public void OnRead (Serialization.ISaveGameReader reader)
        {
            // Reading replaces the dictionary instead of merging into it.
            this.data = reader.Read<Dictionary<string, string>> ();
        }

        #endregion

    }
}
