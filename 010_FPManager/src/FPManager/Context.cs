using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using log4net;

namespace FPManager
{
    /// <summary>
    /// <see cref="Context">Context</see> is a special
    /// <see cref="Stack">System.Collections.Stack</see> used to check if the method
    /// entry point was underson the end of the XML <see cref="FlightPlan.Leg">leg</see> list
    /// </summary>
    /// <remarks>
    /// This structure is needed to distinguish a start lap point from an end lap point
    /// </remarks>
    public class Context: ICloneable, IEnumerable
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        
        private Stack stack;

        /// <summary>
        /// Returns the number of elements of the context stack
        /// </summary>
        public int Count { get { return this.stack.Count; } }

        /// <summary>
        /// <see cref="Context">Context</see> constructor
        /// </summary>
        public Context()
        {
            this.stack = new Stack();
        }

        public object Clone()
        {
            // Stack.Clone is shallow, but the boxed ints it holds cannot change, so the copy is
            // independent.
            return new Context() { stack = this.stack.Clone() as Stack };
        }
        
        /// <summary>
        /// Inserts a number on the stack
        /// </summary>
        /// <param name="i">Number to be inserted</param>
        public void Push(int i)
        {
            this.stack.Push(i);
            log.DebugFormat("Push into context. Size: {0}, Top: {1}", this.Count, i);
        }
        
        /// <summary>
        /// Removes and returns the number at the top of the stack
        /// </summary>
        /// <returns>Value at the top of the stack</returns>
        public int Pop()
        {
            // Pop and Peek throw InvalidOperationException on an empty stack; callers must check
            // Count first.
            int i = (int)this.stack.Pop();
            log.DebugFormat("Pop from context. Size: {0}, Popped: {1}", this.Count, i);
            return i;
        }
        
        /// <summary>
        /// Returns the value at the top of the stack
        /// </summary>
        /// <returns>Value at the top of the stack</returns>
        public int Peek() {
            return (int)this.stack.Peek();
        }
        
        /// <summary>
        /// Returns a string representing the context stack
        /// </summary>
        /// <returns>Representation of the context stack</returns>
        public override string ToString()
        {
            string str = "";
            if (this.Count > 0){
                bool first = true;
                // Stack enumerates from top to bottom, so the top value is printed first, e.g.
                // push 1 then 2 gives "2:1".
                foreach (int i in this.stack)    {
                    if (first) {
                        str += i;
                        first = false;
                    }
                    else
                        str += ":" + i;
                }
            }
            else
                str = "(empty context)";
            return str;
        }

        public virtual IEnumerator GetEnumerator()
        {
            // Wraps the inner enumerator so callers cannot reach or cast to the underlying Stack.
            return new Enumerator(this.stack);
        }

        private class Enumerator : IEnumerator
        {
            private IEnumerator stack_enum;
            internal Enumerator(Stack s)
            {
                stack_enum = s.GetEnumerator();
            }

            public virtual object Current { get { return stack_enum.Current; } }

            public virtual bool MoveNext()
            {
                return stack_enum.MoveNext();
            }

            public virtual void Reset()
            {
                stack_enum.Reset();
            }
        }

    }
}
