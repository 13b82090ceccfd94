/*
 * Provides lock-guarded queue and bool wrappers and a message listener base that uses the queue. A
 * listener maps message types to handlers. EnqueueMessage either runs a handler at once or queues
 * the message, and ProcessMessages later drains up to a fixed number of queued messages,
 * dispatching each through ProcessMessage. Queue access is locked so other threads can enqueue
 * while the owner drains.
 */
using System;
using System.Collections.Generic;

namespace CoreUtil
{
    public class ThreadSafeQueue<T>
    {
        /// <summary>
        /// All members lock on this queue object, so count, peek, dequeue and enqueue never
        /// interleave.
        /// </summary>
        protected Queue<T> internalQueue = new Queue<T>();
        public int Count
        {
            get
            {
                lock (internalQueue)
                {
                    return internalQueue.Count;
                }
            }
        }
        public bool TryDequeue(out T result)
        {
            result = default(T);
            lock (internalQueue)
            {
                if (internalQueue.Count > 0)
                {
                    result = internalQueue.Dequeue();
                    return true;
                }
            }
            return false;
        }

        public bool TryPeek(out T result)
        {
            result = default(T);
            lock (internalQueue)
            {
                if (internalQueue.Count == 0)
                {
                    return false;
                }
                result = internalQueue.Peek();
                return internalQueue.Count > 0;
            }
        }

        public void Enqueue(T entry)
        {
            lock (internalQueue)
            {
                internalQueue.Enqueue(entry);
            }
        }

        /// <summary>
        /// The whole list is added under one lock, so a concurrent TryDequeue sees either none or
        /// all of the batch; a null list throws when iterated.
        /// </summary>
        public void Enqueue(List<T> entries)
        {
            lock (internalQueue)
            {
                foreach (T entry in entries)
                {
                    internalQueue.Enqueue(entry);
                }
            }
        }

    }

    /// <summary>
    /// Reads and writes each lock on the instance; a Get followed by a Set takes two separate
    /// locks, not one atomic step.
    /// </summary>
    public class ThreadSafeBool
    {
        private bool internalBool = false;
        public ThreadSafeBool()
        {

        }
        public ThreadSafeBool(bool _initialValue)
        {
            internalBool = _initialValue;
        }
        public bool Get()
        {
            lock (this)
            {
                return internalBool;
            }
        }

        public void Set(bool value)
        {
            lock (this)
            {
                internalBool = value;
            }
        }
    }

    /// <summary>
    /// Base class to provide functionality for subclasses to be message listeners
    /// </summary>
    public class SubmoduleMessageListener
    {
        private ThreadSafeQueue<SubmoduleMessage> incomingMessages = new ThreadSafeQueue<SubmoduleMessage>();
        /// <summary>
        /// Keyed by exact message type; Add in RegisterHandler throws ArgumentException if the type
        /// already has a handler.
        /// </summary>
        private Dictionary<Type, Action<SubmoduleMessage>> messageHandlers = new Dictionary<Type, Action<SubmoduleMessage>>();
        public static readonly int c_maxMessagesPerFrame = 1000;
        /// <summary>
        /// Subclasses override this to return true to have EnqueueMessage run handlers on the
        /// caller's thread instead of queuing.
        /// </summary>
        public virtual bool AllowSyncMessages
        {
            get { return false; }
        }
        /// <summary>
        /// Adds the handler for the target message type
        /// </summary>
        /// <param name="_messageType"></param>
        /// <param name="_handler"></param>
        public void RegisterHandler(Type _messageType, Action<SubmoduleMessage> _handler)
        {
            messageHandlers.Add(_messageType, _handler);
        }
        /// <summary>
        /// Unregisters the handler for the target message type
        /// </summary>
        /// <param name="_messageType"></param>
        public void UnregisterHandler(Type _messageType)
        {
            messageHandlers.Remove(_messageType);
        }

        public void EnqueueMessage(SubmoduleMessage _message, bool _forceAsync = false)
        {
            if (AllowSyncMessages && _forceAsync == false)
            {
                ProcessMessage(_message);
            }
            else
            {
                incomingMessages.Enqueue(_message);
            }
        }

        /// <summary>
        /// Looks for a handler for the message's own type, then walks base types until one matches
        /// or the chain ends past object, and only the first match runs. Example: with Derived :
        /// Base and a handler only for Base, the Derived lookup fails, currentType becomes Base,
        /// and that handler runs. Returns false when no type in the chain has a handler.
        /// </summary>
        public bool ProcessMessage(SubmoduleMessage _msg)
        {
            bool bWasProcessed = false;
            bool bNoBaseType = false;
            Type currentType = _msg.GetType();
            do
            {
                if (messageHandlers.ContainsKey(currentType))
                {
                    messageHandlers[currentType](_msg);
                    bWasProcessed = true;
                }
                else
                {
                    currentType = currentType.BaseType;
                    bNoBaseType = currentType == null;
                }
            } while (!bWasProcessed && !bNoBaseType);
            return bWasProcessed;
        }

        /// <summary>
        /// Processes the current queue of messages up to a certain amount and returns the number of processed messages
        /// </summary>
        /// <returns></returns>
        public int ProcessMessages()
        {
            int messagesToProcess = c_maxMessagesPerFrame;
            int messagesProcessed = 0;
            SubmoduleMessage incomingMsg;
            // Stops after c_maxMessagesPerFrame messages even if more are queued, and the rest
            // wait for the next call; messages with no handler still count toward the limit and
            // are dropped.
            while (messagesProcessed < messagesToProcess && incomingMessages.TryDequeue(out incomingMsg))
            {
                ProcessMessage(incomingMsg);
                ++messagesProcessed;
            }
            return messagesProcessed;
        }
    }
}
