using System;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace CoreUtil
{
    /************************************************************************/
    /// <summary>
    /// Base class for all submodule messages.
    /// </summary>
    public class SubmoduleMessage
    {
        public SubmoduleMessage() { }
    }



    /************************************************************************/
    /// <summary>
    /// This class provides an interface for a listener that will explicitly process messages
    /// at some point in the future (such as on an update call).  Since its defined in 
    /// terms of some submodule message type, we can handle all processing within
    /// the template class and grab the specific message from the submodule message queue.
    /// </summary>
    public class AsyncMessageListener<ResponseType> : SubmoduleMessageListener
        where ResponseType : SubmoduleMessage
    {
        static readonly int c_updateFreqMS = 250;

        private bool responseHandled = false;
        private System.Threading.Timer updateTimer = null;

        private object handlerData = null;
        private System.Action<SubmoduleMessage, object> handlerFunc;
        public System.Action<SubmoduleMessage, object> HandlerFunc
        {
            set { handlerFunc = value; }
        }

        public object HandlerData
        {
            set { handlerData = value; }
        }

        private bool allowSyncMessages;
        public override bool AllowSyncMessages
        {
            get
            {
                return allowSyncMessages;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <remarks>Registers a handler for ResponseType and, unless synchronous messages are allowed,
        /// starts a timer that processes the queued messages until the response has been handled.</remarks>
        public AsyncMessageListener(bool _allowSync)
        {
            // Remember the choice before anything else, because AllowSyncMessages reports it and
            // it decides below whether a timer is created at all.
            allowSyncMessages = _allowSync;
            // The handler is registered before the timer starts, because the timer fires at once
            // (due time 0) and a response already queued must find a handler.
            RegisterHandler(typeof(ResponseType), HandleResponse);

            // In synchronous mode no timer exists, so the owner has to call ProcessMessages itself
            // for the response to be delivered.
            if (!allowSyncMessages)
            {
                TimerCallback callback = new TimerCallback(UpdateCallback);
                // Due time 0 runs the first poll right away on a thread-pool thread, then every
                // 250 ms until the response is handled.
                updateTimer = new System.Threading.Timer(callback, null, 0, AsyncMessageListener<ResponseType>.c_updateFreqMS);
            }
        }

        /// <summary>
        /// The callback that will resolve the associated submodule message
        /// </summary>
        void UpdateCallback(object _stateInfo)
        {
            // ProcessMessages runs any registered handler, so when the response is queued
            // HandleResponse runs on this timer thread before the flag is checked.
            ProcessMessages();
            if (responseHandled)
            {
                // Disposing stops further polls once the single response has been delivered; this
                // listener is meant for one response only.
                updateTimer.Dispose();
            }
        }

        void HandleResponse(SubmoduleMessage _message)
        {
            // The flag is set before the user handler runs, so the timer stops even if the handler
            // throws.
            responseHandled = true;
            // HandlerFunc has to be assigned before a response arrives; HandlerData may stay null
            // and is passed through as it is.
            handlerFunc.Invoke(_message, handlerData);
        }
    }




    /************************************************************************/
    public class TextWriterTimeStampTraceListener : TextWriterTraceListener
    {
        public TextWriterTimeStampTraceListener(string _filename)
            : base(_filename)
        {}

        public override void WriteLine(string message)
        {
            // Each line is prefixed with UTC time in the round-trip "o" format, so entries from
            // different machines and time zones sort correctly as text.
            string fmsg = $"{DateTime.UtcNow.ToString("o")} {message}";
            base.WriteLine(fmsg);
        }
    }


    /************************************************************************/
    public class ThreadSafeDictionary<K, V>
    {
        protected ShardsReaderWriterLock rwl;   // the slimlock used to lock this data structure
        protected Dictionary<K, V> internalDictionary = new Dictionary<K, V>();

        public K[] Keys
        {
            get
            {
                rwl.EnterReadLock();
                // The keys are copied to an array under the read lock, so the caller can loop over
                // them after the lock is released while other threads change the dictionary.
                K[] keysClone = internalDictionary.Keys.ToArray();
                rwl.ExitReadLock();
                return keysClone;
            }
        }

        public ThreadSafeDictionary()
        {
            rwl = new ShardsReaderWriterLock();
        }

        /// <summary>
        /// Passing in a shared lock lets several containers be guarded as one unit, so a caller
        /// holding it can touch all of them consistently.
        /// </summary>
        public ThreadSafeDictionary(ShardsReaderWriterLock _rwl)
        {
            rwl = _rwl;
        }

        /// <summary>
        /// Only will insert an entry into the dictionary if the key does not already exist.
        /// </summary>
        /// <returns>True if entry doesnt already exist and was inserted. False if entry already exists.</returns>
        public bool AddIfNotExist(K _key, V _value)
        {
            bool valueInserted = false;

            rwl.EnterWriteLock();
            try
            {
                if (!internalDictionary.ContainsKey(_key))
                {
                    internalDictionary.Add(_key, _value);
                    valueInserted = true;
                }
            }
            finally
            {
                rwl.ExitWriteLock();
            }

            return valueInserted;
        }

        /// <summary>
        /// Attempts to retrieve the value of the specified key. If successful then the _value parameter
        /// is set to this value and the return value is true. If unsuccessful, then the _value parameter is undefined,
        /// and the return value is false.
        /// </summary>
        /// <returns>True if key exists and was retrieved. False if failed.</returns>
        public bool TryGet(K _key, out V _value)
        {
            bool keyExists = false;
            // An out parameter must be assigned on every path; on a missing key the caller gets
            // default(V).
            _value = default(V);

            rwl.EnterReadLock();
            try
            {
                if (internalDictionary.TryGetValue(_key, out _value))
                {
                    keyExists = true;
                }
            }
            finally
            {
                rwl.ExitReadLock();
            }

            return keyExists;
        }

        /// <summary>
        /// Inserts a new value into the dictionary or sets the value of an existing value to the new value.
        /// </summary>
        public void Set(K _key, V _value)
        {
            rwl.EnterWriteLock();
            try
            {
                internalDictionary[_key] = _value;
            }
            finally
            {
                rwl.ExitWriteLock();
            }
        }

        /// <summary>
        /// Attempts to retrieve the value of the specified key under a read lock. If such a value exists, it will apply _functor to
        /// that value and return true. If the key does not exist, false is returned.
        /// </summary>
        public bool TryRead(K _key, Action<V> _functor)
        {
            bool valueExists = false;
            rwl.EnterReadLock();
            try
            {
                if (internalDictionary.ContainsKey(_key))
                {
                    // The functor runs while the read lock is held, so it should be short and
                    // should only read the value.
                    _functor(internalDictionary[_key]);
                    valueExists = true;
                }
            }
            finally
            {
                rwl.ExitReadLock();
            }
            return valueExists;
        }

        /// <summary>
        /// Attempts to retrieve the value of the specified key under a write lock. If such a value exists, it will apply _functor to
        /// that value and return true. If the key does not exist, false is returned.
        /// </summary>
        public bool TryModify(K _key, Action<V> _functor)
        {
            bool valueExists = false;
            rwl.EnterWriteLock();
            try
            {
                if (internalDictionary.ContainsKey(_key))
                {
                    // The functor gets the stored value itself; when V is a value type it gets a
                    // copy, and changes to that copy are not written back into the dictionary.
                    _functor(internalDictionary[_key]);
                    valueExists = true;
                }
            }
            finally
            {
                rwl.ExitWriteLock();
            }
            return valueExists;
        }

        /// <summary>
        /// Removes the key from this dictionary if it already exists.
        /// </summary>
        public void RemoveIfExist(K _key)
        {
            rwl.EnterWriteLock();
            try
            {
                // Remove returns false for a missing key instead of throwing, so removing an
                // absent key does nothing.
                internalDictionary.Remove(_key);
            }
            finally
            {
                rwl.ExitWriteLock();
            }
        }

        /// <summary>
        /// Removes all elements from this dictionary
        /// </summary>
        public void Clear()
        {
            rwl.EnterWriteLock();
            try
            {
                internalDictionary.Clear();
            }
            finally
            {
                rwl.ExitWriteLock();
            }
        }

        /// <summary>
        /// For each element of the dictionary apply _functor(element) 
        /// </summary>
        public void ForEach(Action<KeyValuePair<K, V>> _functor)
        {
            rwl.EnterReadLock();
            try
            {
                // The loop runs entirely under the read lock; the functor must not add or remove
                // entries, or the enumerator will throw.
                var enumerator = internalDictionary.GetEnumerator();
                while(enumerator.MoveNext())
                {
                    _functor(enumerator.Current);
                }
            }
            finally
            {
                rwl.ExitReadLock();
            }
        }

        /// <summary>
        /// Allocates a list that is a clone of all elements that are in this thread safe dictionary
        /// </summary>
        public List<KeyValuePair<K, V>> ToList()
        {
            List<KeyValuePair<K, V>> outList = null;
            rwl.EnterReadLock();
            try
            {
                // The copy is taken under the lock, so the returned list stays usable after the
                // lock is released.
                outList = internalDictionary.ToList();
            }
            finally
            {
                rwl.ExitReadLock();
            }
            return outList;
        }

        /// <summary>
        /// Number of elements in the dictionary
        /// </summary>
        public int Count()
        {
            int count = 0;
            rwl.EnterReadLock();
            try
            {
                // LINQ Count on a dictionary uses its Count property, so this costs no
                // enumeration.
                count = internalDictionary.Count();
            }
            finally
            {
                rwl.ExitReadLock();
            }
            return count;
        }

        /// <summary>
        /// True if a key exists in this dictionary
        /// </summary>
        public bool ContainsKey(K _key)
        {
            bool keyExists = false;
            rwl.EnterReadLock();
            try
            {
                keyExists = internalDictionary.ContainsKey(_key);
            }
            finally
            {
                rwl.ExitReadLock();
            }
            return keyExists;
        }

        /// <summary>
        /// True if there are any entries in this dictionary
        /// </summary>
        public bool Any()
        {
            bool hasAny = false;
            rwl.EnterReadLock();
            try
            {
                hasAny = internalDictionary.Any();
            }
            finally
            {
                rwl.ExitReadLock();
            }
            return hasAny;
        }

        /// <summary>
        /// True if there are any entries in this dictionary that satisfy _functor(element) returns true
        /// </summary>
        public bool Any(Func<KeyValuePair<K, V>, bool> _functor)
        {
            bool hasAny = false;
            rwl.EnterReadLock();
            try
            {
                // The predicate is called under the read lock and stops at the first match.
                hasAny = internalDictionary.Any(_functor);
            }
            finally
            {
                rwl.ExitReadLock();
            }
            return hasAny;
        }

        /// <summary>
        /// Allows CORE framework builders to hook up to read lock, but should avoid calling this in module code since it introduces
        /// raceconditions with enumerators, that happen in non-obvious ways. Possible usage in date serialization code
        /// </summary>
        public void EnterReadLock()
        {
            // Every EnterReadLock must be matched by ExitReadLock on the same lock, normally in a
            // finally block.
            rwl.EnterReadLock();
        }

        /// <summary>
        /// Allows CORE framework builders to hook up to read lock, but should avoid calling this in module code since it introduces
        /// raceconditions with enumerators, that happen in non-obvious ways. Possible usage in date serialization code
        /// </summary>
        public void ExitReadLock()
        {
            rwl.ExitReadLock();
        }

        /// <summary>
        /// Allows writers of new code to hook up to write lock, but should avoid calling this in module code since it introduces
        /// raceconditions with enumerators, that happen in non-obvious ways. Possible usage in data serialization code.
        /// </summary>
        public void EnterWriteLock()
        {
            rwl.EnterWriteLock();
        }

        /// <summary>
        /// Allows writers of new code to hook up to write lock, but should avoid calling this in module code since it introduces
        /// raceconditions with enumerators, that happen in non-obvious ways. Possible usage in data serialization code.
        /// </summary>
        public void ExitWriteLock()
        {
            rwl.ExitWriteLock();
        }

        /// <summary>
        /// This method should be avoided since it neither provides a read or write lock and relies on a calling
        /// function to provide one or rely on a subsequent batch of updates (data deserialization).
        /// </summary>
        public Dictionary<K, V>.Enumerator GetEnumerator()
        {
            // The enumerator reads the dictionary directly; the caller has to hold one of the
            // locks above or be sure no other thread writes meanwhile.
            return internalDictionary.GetEnumerator();
        }
    }



    /************************************************************************/
    /// <summary>
    /// Thread safe wrapper around generic list class. 
    /// </summary>
    /// <remarks>No write while iterating capability. </remarks>
    public class ThreadSafeList<T>
    {
        private ShardsReaderWriterLock rwl;
        private List<T> internalList = new List<T>();

        public ThreadSafeList()
        {
            rwl = new ShardsReaderWriterLock();
        }

        /// <summary>
        /// A shared lock lets this list be locked together with other containers built on the same
        /// lock.
        /// </summary>
        public ThreadSafeList(ShardsReaderWriterLock _rwl)
        {
            rwl = _rwl;
        }

        #region Methods
        /// <summary>
        /// Returns the number of elements in the list. Thread safe with read lock.
        /// </summary>
        public int Count
        {
            get
            {
                int count = 0;
                rwl.EnterReadLock();
                try
                {
                    count = internalList.Count;
                }
                finally
                {
                    rwl.ExitReadLock();
                }

                return count;
            }
        }

        /// <summary>
        /// Thread safe add to list method with write lock necessary.
        /// </summary>
        public void Add(T _value)
        {
            rwl.EnterWriteLock();
            try
            {
                internalList.Add(_value);
            }
            finally
            {
                rwl.ExitWriteLock();
            }
        }

        /// <summary>
        /// Thread safe add range to list method with write lock necessary.
        /// </summary>
        public void AddRange(IEnumerable<T> _values)
        {
            rwl.EnterWriteLock();
            try
            {
                // The whole range is added under one write lock, so readers never see only part of
                // it.
                internalList.AddRange(_values);
            }
            finally
            {
                rwl.ExitWriteLock();
            }
        }

        /// <summary>
        /// remove value, if it exists, write lock required
        /// </summary>
        public void RemoveIfExist(T _value)
        {
            rwl.EnterWriteLock();
            try
            {
                // Only the first matching item is removed; a missing item is ignored.
                internalList.Remove(_value);
            }
            finally
            {
                rwl.ExitWriteLock();
            }
        }

        /// <summary>
        /// Removes all items for which functor(item) is true
        /// </summary>
        public void RemoveAll(Predicate<T> _functor)
        {
            rwl.EnterWriteLock();
            try
            {
                // The predicate runs under the write lock and must not call back into this list.
                internalList.RemoveAll(_functor);
            }
            finally
            {
                rwl.ExitWriteLock();
            }
        }

        /// <summary>
        /// Remove all elemnets from this list
        /// </summary>
        public void Clear()
        {
            rwl.EnterWriteLock();
            try
            {
                internalList.Clear();
            }
            finally
            {
                rwl.ExitWriteLock();
            }
        }

        /// <summary>
        /// Applies _functor(item) for each item in list
        /// </summary>
        public void ForEach(Action<T> _functor)
        {
            rwl.EnterReadLock();
            try
            {
                // The functor must not add or remove items from this list, or the foreach
                // enumerator will throw.
                foreach (var item in internalList)
                {
                    _functor(item);
                }
            }
            finally
            {
                rwl.ExitReadLock();
            }
        }

        /// <summary>
        /// Returns true if the functor(item) is true for any entries in list.
        /// </summary>
        public bool Any(Func<T, bool> _functor)
        {
            bool anyResult = false;
            rwl.EnterReadLock();
            try
            {
                anyResult = internalList.Any(_functor);
            }
            finally
            {
                rwl.ExitReadLock();
            }

            return anyResult;
        }

        /// <summary>
        /// Derived from List<T>.ConvertAll(Converter<T, TOutput> converter)
        /// Converts all element in this list to a new list of type TOutput according to the _converter() method.
        /// </summary>
        public List<TOutput> ConvertAll<TOutput>(Converter<T, TOutput> _converter)
        {
            List<TOutput> convertedList = null;
            rwl.EnterReadLock();
            try
            {
                convertedList = internalList.ConvertAll(_converter);
            }
            finally
            {
                rwl.ExitReadLock();
            }

            return convertedList;
        }

        /// <summary>
        /// Inserts all elements from this list into the new list _destination
        /// </summary>
        public void CopyTo(out List<T> _destination)
        {
            // A new list is always allocated, so the caller gets an independent snapshot even when
            // this list is empty.
            _destination = new List<T>();
            rwl.EnterReadLock();
            try
            {
                _destination.AddRange(internalList);
            }
            finally
            {
                rwl.ExitReadLock();
            }
        }

        public void CopyTo(out T[] _destination)
        {
            rwl.EnterReadLock();
            try
            {
                // An empty list gives an empty array, not null.
                _destination = internalList.ToArray();
            }
            finally
            {
                rwl.ExitReadLock();
            }
        }
        #endregion Methods

        #region Not Thread Safe Methods
        /// <summary>
        /// Allows consumers of ThreadSafeList to enter a read critical section to avoid having to aquire a read 
        /// lock multiple times in a functor that would occur when iterating over an incrementing enumeration with a RemoveIfExist()
        /// call.
        /// </summary>
        /// <remarks>Must be paired with a call to ExitReadLock() to insure the read lock is released.</remarks>
        public void EnterReadLock()
        {
            rwl.EnterReadLock();
        }

        /// <summary>
        /// Allows consumers of ThreadSafeList to exit a read critical section.
        /// </summary>
        /// <remarks>Must follow a call to EnterReadLock().</remarks>
        public void ExitReadLock()
        {
            rwl.ExitReadLock();
        }

        /// <summary>
        /// Allows consumers of ThreadSafeList to begin write critical section
        /// </summary>
        /// <remarks>Must be paired with a call to ExitWriteLock() to insure the write lock is released.</remarks>
        public void EnterWriteLock()
        {
            rwl.EnterWriteLock();
        }

        /// <summary>
        /// Allows consumers of ThreadSafeList to end write critical section
        /// </summary>
        /// <remarks>Must follow a call to EnterWriteLock().</remarks>
        public void ExitWriteLock()
        {
            rwl.ExitWriteLock();
        }

        /// <summary>
        /// Returns the underlying list, but without a read or write lock. This should only
        /// be used by data serialization or new module developers that are inserting this list into a framework
        /// that was implemented without the same level of locking. This definitely should not be done 
        /// inside a ModuleController.
        /// </summary> 
        public List<T> GetInternalList()
        {
            // The reference returned is the live list, so any use of it skips the locking done by
            // the methods above.
            return internalList;
        }
        #endregion Not Thread Safe Methods
    }




    /************************************************************************/
    /// <summary>
    /// This is a user defined data type that allows access of some thread safe booleans that indicate various states necessary
    /// for handling thread shutdown conditions.
    /// </summary>
    public class ThreadShutdownState
    {
        #region Properties
        /// <summary>
        /// Each flag is kept in its own ThreadSafeBool, so the threads setting and reading shutdown
        /// state do not share one lock.
        /// </summary>
        public bool ShouldShutdown { get { return tsShouldShutdown.Get(); } set { tsShouldShutdown.Set(value); } }
        protected ThreadSafeBool tsShouldShutdown = new ThreadSafeBool();

        public bool ShouldRestart { get { return tsShouldRestart.Get(); } set { tsShouldRestart.Set(value); } }
        protected ThreadSafeBool tsShouldRestart = new ThreadSafeBool();

        public bool ForceImmediateShutdown { get { return tsForce.Get(); } set { tsForce.Set(value); } }
        protected ThreadSafeBool tsForce = new ThreadSafeBool();

        public bool ShutdownComplete { get { return tsShutdownComplete.Get(); } set { tsShutdownComplete.Set(value); } }
        protected ThreadSafeBool tsShutdownComplete = new ThreadSafeBool();

        public bool Error { get { return tsError.Get(); } set { tsError.Set(value); } }
        protected ThreadSafeBool tsError = new ThreadSafeBool();

        /// <summary>
        /// LastError is a plain field without the wrapping used for the flags above.
        /// </summary>
        public string LastError;
        #endregion Properties


        #region Methods
        public void Reset()
        {
            // Only the four shutdown flags are cleared; Error and LastError are left as they are.
            ShutdownComplete = false;
            ShouldRestart = false;
            ForceImmediateShutdown = false;
            ShouldShutdown = false;
        }
        #endregion Methods
    }



    /************************************************************************/
    public class TraceModule
    {
        private TraceSource traceSource;
        public TraceSource TraceSource
        {
            get { return traceSource; }
        }

        public TraceModule(string _moduleName)
        {
            traceSource = new TraceSource(_moduleName);
            // The switch lets every event level through; each listener's EventTypeFilter then
            // decides what it writes, so one source can send full detail to a file and less to the
            // console.
            traceSource.Switch = new SourceSwitch("enabled");
            traceSource.Switch.Level = SourceLevels.All;
        }

        public TraceModule AddDebugLogFileListener(string _fileName, SourceLevels _level)
        {
            // Returns this so listener additions can be chained after the constructor.
            traceSource.Listeners.Add(new TextWriterTimeStampTraceListener(_fileName) { Filter = new EventTypeFilter(_level) });
            return this;
        }

        public TraceModule AddDebugConsoleListener(System.Diagnostics.SourceLevels _level)
        {
            traceSource.Listeners.Add(new UnityConsoleTraceListener() { Filter = new EventTypeFilter(_level) });
            return this;
        }
    }



    /************************************************************************/
    public class UnityConsoleTraceListener : ConsoleTraceListener
    {
        public override void Write(string message)
        {
            // Write passes the text on unchanged; only WriteLine adds the local-time prefix, so a
            // message built from Write calls gets no timestamp.
            UnityEngine.Debug.Log(message);
        }
        public override void WriteLine(string message)
        {
            // The prefix is local time, month/day and 24-hour clock, with no year and no zone,
            // unlike the UTC stamp used in log files.
            UnityEngine.Debug.Log($"{DateTime.Now.ToString("MM/dd HH:mm:ss")}: {message}");
        }
    }
}
