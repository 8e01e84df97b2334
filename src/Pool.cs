/*
 * A first-in, first-out queue built on a singly linked list: Add appends at the back, Pop and Peek
 * read from the front, and enumeration walks from front to back without removing anything.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PriroMex
{
    public class Pool<T> : IEnumerable<T>
    {
        private Link front;
        private Link back;

        private class Link
        {
            public readonly T item;
            public Link next;

            public Link(T item)
            {
                this.item = item;
            }
        }

        public void Add(T item)
        {
            // An empty pool is detected by front alone; back may still point at a removed link
            // after Pop or Clear, and it is reset here.
            if (front == null)
            {
                front = new Link(item);
                back = front;
            }
            else
            {
                Link link = new Link(item);
                back.next = link;
                back = link;
            }
        }

        public T Pop()
        {
            if (front == null)
                throw new InvalidOperationException("This pool is empty!");
            T item = front.item;
            front = front.next;
            return item;
        }

        public T Peek()
        {
            if (front == null)
                throw new InvalidOperationException("This pool is empty!");
            return front.item;
        }

        public bool IsEmpty()
        {
            return front == null;
        }

        public void Clear()
        {
            // Dropping front unlinks every item; back is left stale, but it is not read until Add
            // resets it.
            front = null;
        }

        /// <summary>
        /// Yields every item from front to back.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            if (front != null)
            {
                Link link = front;
                while (link != null)
                {
                    yield return link.item;
                    link = link.next;
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
