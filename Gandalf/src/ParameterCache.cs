/*
 * Keeps arbitrary objects in memory under newly generated GUID strings, so a caller can hand out a
 * short id and look the object up later. Entries are never removed one by one. The whole
 * dictionary is dropped when the manager system shuts down.
 */
using System.Collections.Generic;
using CyveZo.App.Common;

namespace Gandalf
{
    public class ParameterCache : IManager
    {
        private Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public string storeParameter(object parameter)
        {
            // Each call makes a new key, so storing the same object twice gives two ids that both
            // resolve to it.
            var key = System.Guid.NewGuid().ToString();
            _parameters[key] = parameter;
            return key;
        }

        public object fetchParameter(string paramterId)
        {
            // Null, empty and unknown ids all give null, the same result as a stored null value.
            if (string.IsNullOrEmpty(paramterId))
                return null;

            if (!_parameters.ContainsKey(paramterId))
                return null;

            try
            {
                return _parameters[paramterId];
            }
            catch
            {
                return null;
            }
        }

        public void OnManagerSystemReady()
        {
        }

        public void OnManagerSystemShutdown()
        {
            _parameters = null;
        }
    }
}
