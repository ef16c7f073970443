/*
 * Runs one consumer thread that takes items in FIFO order and passes each to OnProcessData outside
 * the lock, so QueueData blocks producers only for the enqueue itself. DoWork must be called to
 * start the thread; items queued earlier simply wait. Stop makes the worker return at its next
 * check even if items remain, and Dispose also waits for it to end.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Utilities
{
    /// <summary>
    /// Hands queued items, in order, to OnProcessData on one background worker thread. A
    /// maxQueueLength of -1 means no bound; past the bound new items are dropped.
    /// </summary>
    public class ProcessingQueue<T> : IDisposable
    {
        public event Action<T> OnProcessData;

        readonly Queue<T> _items = new Queue<T>();
        readonly int _maxQueueLength;
        readonly ThreadPriority _priority;
        readonly string _name;
        Thread _thread;
        bool _stopped;

        public ProcessingQueue(int maxQueueLength, ThreadPriority priority, string name)
        {
            _maxQueueLength = maxQueueLength;
            _priority = priority;
            _name = name;
        }

        public void DoWork()
        {
            _thread = new Thread(Work) { IsBackground = true, Priority = _priority, Name = _name };
            _thread.Start();
        }

        public void QueueData(T data)
        {
            lock (_items)
            {
                // With a bound of 3 and three items waiting, a fourth call returns without queuing
                // anything; any negative bound turns the check off.
                if (_maxQueueLength < 0 || _items.Count < _maxQueueLength)
                {
                    _items.Enqueue(data);
                    Monitor.Pulse(_items);
                }
            }
        }

        void Work()
        {
            while (true)
            {
                T item;
                lock (_items)
                {
                    // Waiting in a loop rechecks both conditions after every wake-up, since a
                    // pulse does not guarantee an item is there.
                    while (_items.Count == 0 && !_stopped)
                    {
                        Monitor.Wait(_items);
                    }
                    // Stopping takes precedence over pending items, which are left undelivered.
                    if (_stopped)
                    {
                        return;
                    }
                    item = _items.Dequeue();
                }
                try
                {
                    OnProcessData?.Invoke(item);
                }
                catch (Exception e)
                {
                    // A failing handler is logged with the queue's name, and the loop goes on with
                    // the next item.
                    Console.Error.WriteLine(_name + ": " + e);
                }
            }
        }

        public void Stop()
        {
            lock (_items)
            {
                _stopped = true;
                Monitor.PulseAll(_items);
            }
        }

        public void Dispose()
        {
            Stop();
            // Join is skipped when DoWork never ran.
            _thread?.Join();
        }
    }
}
