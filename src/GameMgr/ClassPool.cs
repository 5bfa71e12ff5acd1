/*
 * Recycles instances of any class with a parameterless constructor through a stack: New reuses the
 * most recently recovered object or constructs a new one, and Recover pushes an object back as it
 * is, without resetting it.
 */
using System.Collections;
using System.Collections.Generic;

namespace GameMgr
{
    public class ClassPool<T> where T : class, new()
    {
        public string name;
        private Stack<T> m_objectStack = new Stack<T>();
        
        public T New()
        {
            if (m_objectStack.Count != 0)
            {
                return m_objectStack.Pop();
            }
            else
            {
                return new T();
            }
        }
        
        public void Recover(T t)
        {
            m_objectStack.Push(t);
        }

        /// <summary>
        /// Counts only the idle objects waiting in the stack, not every object the pool has
        /// created.
        /// </summary>
        public int Count
        {
            get
            {
                return m_objectStack.Count;
            }
        }

        ~ClassPool()
        {
            m_objectStack.Clear();
            m_objectStack = null;
        }

    }

}
