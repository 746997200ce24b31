/*
 * Pools items of T on a stack: Get pops a spare or makes one, Insert pushes an item back with no
 * checks, and Clear drops all spares. New items are default(T) when that default is non-null, as
 * for ordinary value types, and new T() otherwise, as for classes.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Microsoft.Xna.Framework.GamerServices;

using Reactor;
using Reactor.Managers;
using Reactor.Rendering;

using Reactor.Content;
using Reactor.Framework;
using Reactor.Maths;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;

namespace Reactor.Objects
{
    public class FreeList<T> where T : new()
    {
        Stack<T> stack;
        public FreeList()
        {
            stack = new Stack<T>();
        }

        /// <summary>
        /// Preallocates size items, so FreeList&lt;Vector3&gt;(3) starts with three zero vectors,
        /// while a class type starts with three new instances.
        /// </summary>
        public FreeList(int size)
        {
            stack = new Stack<T>(size);

            for (int i = 0; i < size; i++)
            {
                T newItem;
                if (default(T) != null)
                {
                    newItem = default(T);
                }
                else
                {
                    newItem = new T();
                }

                stack.Push(newItem);
            }
        }

        public T Get()
        {
            if (stack.Count > 0)
            {
                return stack.Pop();
            }

            // Otherwise create a new object.
            if (default(T) != null)
            {
                return default(T);
            }
            else
            {
                return new T();
            }
        }

        public void Insert(T item)
        {
            stack.Push(item);
        }

        public void Clear()
        {
            stack.Clear();
        }
    }
}
