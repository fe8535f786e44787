using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Gandalf.Wearables
{
    /// <summary>
    /// A message exchanged with the wearable: named values (int, bool, double, string) and nested
    /// models (a string-keyed dictionary, such as the programs by position). Messages are created
    /// through <see cref="IDeviceProtocol"/>.
    /// </summary>
    public class Message
    {
        private readonly Dictionary<string, object> values;

        public Message() : this(null)
        {
        }

        public Message(IDictionary<string, object> values)
        {
            this.values = values == null ? new Dictionary<string, object>() : new Dictionary<string, object>(values);
        }

        /// <summary>
        /// The model keys this message holds; raw keys that name no model key are left out.
        /// </summary>
        public IEnumerable<ModelKey> Keys => values.Keys.Select(ModelKey.FromRawValue).Where(key => key != null).ToList();

        public IEnumerable<string> RawKeys => values.Keys.ToList();

        public IReadOnlyDictionary<string, object> Values => values;

        public bool Contains(string rawKey) => values.ContainsKey(rawKey);

        public void AddInt(ModelKey key, int value) => Add(key.RawValue, value);

        public void AddBool(ModelKey key, bool value) => Add(key.RawValue, value);

        public void AddModel(ModelKey key, Dictionary<string, object> model) => Add(key.RawValue, model);

        public void Add(string rawKey, object value)
        {
            values[rawKey] = value is Message message ? message.values : value;
        }

        public int GetInt(ModelKey key) => Convert.ToInt32(values[key.RawValue]);

        public bool GetBool(ModelKey key) => Convert.ToBoolean(values[key.RawValue]);

        public double GetDouble(string rawKey) => Convert.ToDouble(values[rawKey]);

        public string GetString(string rawKey) => values.TryGetValue(rawKey, out var value) ? value?.ToString() : null;

        public Message GetMessage(ModelKey key) => GetMessage(key.RawValue);

        /// <summary>
        /// The nested model under the raw key as a message, or null when there is none.
        /// </summary>
        public Message GetMessage(string rawKey)
        {
            values.TryGetValue(rawKey, out var value);
            return value switch
            {
                Message message => message,
                IDictionary<string, object> model => new Message(model),
                _ => null,
            };
        }

        /// <summary>
        /// Adds the other message's values to this one. A value under the same key is replaced,
        /// except that two nested models are merged, so entries of a list built in several steps
        /// (such as favorites by position) are all kept.
        /// </summary>
        public void Append(Message other)
        {
            if (other == null)
                return;

            Merge(values, other.values);
        }

        private static void Merge(IDictionary<string, object> target, IDictionary<string, object> source)
        {
            foreach (var entry in source)
            {
                if (target.TryGetValue(entry.Key, out var existing)
                    && existing is IDictionary<string, object> existingModel
                    && entry.Value is IDictionary<string, object> addedModel)
                {
                    var merged = new Dictionary<string, object>(existingModel);
                    Merge(merged, addedModel);
                    target[entry.Key] = merged;
                }
                else
                {
                    target[entry.Key] = entry.Value;
                }
            }
        }

        public override string ToString() => JsonConvert.SerializeObject(values);
    }
}
