using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Collections;

namespace Utils
{
  /// <summary>
  /// The semaphore count tracks the items in the queue (Clear drains it), so Dequeue blocks until an item exists.
  /// Peek and Get never wait.
  /// </summary>
  public class BlockingQueue<T> : IEnumerable<T>, IDisposable
  {
      private List<T> _queue = new List<T>();
      private Semaphore _semaphore = new Semaphore(0, int.MaxValue);

      /// <summary>
      /// Read without the lock, so the value may already be stale when used.
      /// </summary>
      public int Count
      {
          get { return _queue.Count; }
      }

      //Not consuming the elem
      public T Peek()
      {
          lock (_queue)
          {
            if (_queue.Count == 0)
              throw new InvalidOperationException("Queue is empty");

            return _queue[0];
          }
      }

      public T Get(int i)
      {
          lock (_queue)
          {
            // i must be in 0..Count-1. Example: with 3 items, Get(3) throws.
            if (_queue.Count < i + 1)
              throw new InvalidOperationException("Index out of range.");

            return _queue[i];
          }
      }

      /// <summary>
      /// This is the same monitor the lock statements use. Holding it blocks every other queue
      /// operation until ReleaseLock runs on the same thread.
      /// </summary>
      public void AcquireLock()
      {
          Monitor.Enter( _queue );
      }

      public void ReleaseLock()
      {
          Monitor.Exit( _queue );
      }

      public void Enqueue(T data)
      {
          // Nulls are rejected, so a dequeued element is never null.
          if (data == null) throw new ArgumentNullException("data");

          lock (_queue)
          {
              _queue.Add(data);
          }
          // Release comes after the item is in the list, so a woken consumer finds one unless a
          // Clear removed it first; that consumer then waits again.
          _semaphore.Release();
      }

      public T Dequeue()
      {
          // The wait happens outside the lock. A blocked consumer must not hold the monitor that
          // Enqueue needs to add the item.
          while (true)
          {
              _semaphore.WaitOne();

              lock (_queue)
              {
                  if (_queue.Count == 0)
                      continue;
                  T elem = _queue[0];
                  _queue.RemoveAt(0);
                  return elem;
              }
          }
      }

      private IEnumerable<T> Where( Func<T,bool> predicate )
      {
          lock (_queue)
          {
            return _queue.Where( predicate );
          }
      }

      public void Clear()
      {
          lock (_queue)
          {
            int removed = _queue.Count;
            _queue.Clear();
            for (int i = 0; i < removed && _semaphore.WaitOne(0); i++) { }
          }
      }

      // insert new_elem just before existing (which is still there)
      public void InsertBefore(T new_elem, T existing)
      {
        if (new_elem == null) throw new ArgumentNullException("new_elem");
        lock(_queue)
        {
          // existing must still be in the queue, and new_elem takes its index.
          _queue.Insert( _queue.IndexOf(existing), new_elem );
        }
        // Counts the inserted element as one more item for Dequeue.
        _semaphore.Release();
      }

      void IDisposable.Dispose()
      {
          if (_semaphore != null)
          {
              _semaphore.Close();
              _semaphore = null;
          }
      }

      // Not thread safe but it's a non-sense given the purpose of the queue
      public virtual IEnumerator GetEnumerator()
      {
        return new Enumerator( this._queue );
      }

      class Enumerator : IEnumerator<T>
      {
        internal Enumerator(List<T> q)
        {
          queue_enum = ( (IEnumerable) q).GetEnumerator();
        }
        public void Dispose()
        {
          // nothing to do
        }
        public bool MoveNext()
        {
          return queue_enum.MoveNext();
        }
        public T Current
        {
          get
          {
            return (queue_enum as IEnumerator<T>).Current;
          }
        }
        void System.Collections.IEnumerator.Reset()
        {
          queue_enum.Reset();
        }
        object System.Collections.IEnumerator.Current
        {
          get
          {
            return (object)queue_enum.Current;
          }
        }

        private IEnumerator queue_enum;
      }

      #region IEnumerable<T> Members

      IEnumerator<T> IEnumerable<T>.GetEnumerator()
      {
          return (IEnumerator<T>) (this.GetEnumerator());
      }
      #endregion
  }
}
