/*
 * Process-wide store that holds messenger messages, in one list per message type, until a caller
 * reads or clears them. A type must be registered with Init before Store keeps anything for it.
 * For an unregistered type, Store discards the message, GetMessages returns an empty list and
 * ClearMessages does nothing. Store, GetMessages and ClearMessages each hold the same one-slot
 * semaphore while they touch a list, so async callers do not change a list at the same time.
 */
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using CyveZo.App.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Gandalf.Cross.Events.Queue
{
    public class ActionQueue
    {
        /// <summary>
        /// Set once by the static constructor; the constructor is private, so this is the only
        /// instance.
        /// </summary>
        public static ActionQueue Instance { get; private set; }
        
        /// <summary>
        /// The key is the name of the generic type argument, not the message's runtime type, so
        /// Store&lt;MvxMessage&gt;(x) files x under MvxMessage even when x is a subclass.
        /// </summary>
        private readonly IDictionary<String, List<MvxMessage>> _messagesContainer = new Dictionary<string, List<MvxMessage>>();
        /// <summary>
        /// An initial count of 1 makes this an async mutex over the dictionary's lists.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _semaphoreSlim = new System.Threading.SemaphoreSlim(1);

        private ActionQueue() { }

        static ActionQueue ()
        {
            Instance = new ActionQueue();
        }

        public void Init<TForMessage>() where TForMessage : MvxMessage
        {
            string key = typeof(TForMessage).ToString();
            // A second Init for the same type keeps the existing list and its messages.
            if (!_messagesContainer.ContainsKey(key))
            {
                _messagesContainer.Add(key, new List<MvxMessage>());
            }
        }

        public async Task Store<TForMessage>(TForMessage message) where TForMessage : MvxMessage
        {
            try
            {
                await _semaphoreSlim.WaitAsync();

                string key = typeof(TForMessage).ToString();
                // If Init was never called for this type, the message is silently dropped.
                if (_messagesContainer.ContainsKey(key))
                {
                    _messagesContainer[key].Add(message);
                }
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        public async Task<IEnumerable<TForMessage>> GetMessages<TForMessage>() where TForMessage : MvxMessage
        {
            List<TForMessage> listMessagesToReturn = new List<TForMessage>();

            try
            {
                await _semaphoreSlim.WaitAsync();

                string key = typeof(TForMessage).ToString();
                if (_messagesContainer.ContainsKey(key))
                {
                    // Returns a copy, so later Store or Clear calls do not change what the caller
                    // holds; the cast succeeds because Store<T> only adds T instances under T's
                    // key.
                    listMessagesToReturn.AddRange(_messagesContainer[key].Cast<TForMessage>());
                }
            }
            finally
            {
                _semaphoreSlim.Release();
            }

            return listMessagesToReturn;
        }

        public async Task ClearMessages<TForMessage>() where TForMessage : MvxMessage
        {
            try
            {
                await _semaphoreSlim.WaitAsync();

                string key = typeof(TForMessage).ToString();
                if (_messagesContainer.ContainsKey(key))
                {
                    _messagesContainer[key].Clear();
                }
            }
            finally
            {
                _semaphoreSlim.Release();
            }
        }

        public async Task<IEnumerable<TForMessage>> GetAndClearMessages<TForMessage>() where TForMessage : MvxMessage
        {
            // The read and the clear each take the semaphore separately.
            var messagesToReturn = await GetMessages<TForMessage>();
            await ClearMessages<TForMessage>();
            return messagesToReturn;
        }
    }
}
