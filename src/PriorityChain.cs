/*
 * Keeps items in a doubly linked list sorted by ascending GetPriority, with equal priorities in
 * insertion order. Add walks from the head to the first item with a strictly higher priority and
 * inserts before it; Remove unlinks every item equal to the one given. The enumerator reads the
 * next link before handing out each item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace PriroMex
{
    public sealed class PriorityChain<T> : IEnumerable<T> where T : IPrioritized
    {
        private sealed class Link
        {
            private readonly T item;
            private Link previous;
            private Link next;

            public Link(T item)
            {
                this.item = item;
            }

            public T GetItem()
            {
                return item;
            }

            /// <summary>
            /// Splices link in between this node and the old next; used for insertion at the head
            /// and in the middle.
            /// </summary>
            public void AddAfter(Link link)
            {
                if (next != null) {
                    next.previous = link;
                    link.next = next;
                }
                next = link;
                link.previous = this;
            }

            /// <summary>
            /// Unlinks this node from its neighbours but keeps its own pointers, so an enumerator
            /// that already holds the following link can continue.
            /// </summary>
            public void Remove ()
            {
                if (previous != null)
                {
                    previous.next = next;
                }
                if (next != null)
                {
                    next.previous = previous;
                }
            }

            public Link GetNext ()
            {
                return next;
            }
        }

        private Link first;

		public void Add(T item) {
			if (first == null) {
				first = new Link (item);
                return;
			}

			// Priority is read only here; changing it later does not reorder the chain.
			int priority = item.GetPriority();

            T check = first.GetItem();
            // Example: for a chain of 0, 0, 1000 and a new item of 500, the head is not higher,
            // the walk stops at 1000, and the item goes after the second 0.
            if (check.GetPriority() > priority) {
				Link temp = new Link (item);
				temp.AddAfter (first);
                first = temp;
				return;
			}

			Link previous = first;
			Link current = previous.GetNext ();
			while (current != null) {
                check = current.GetItem ();
                if (check.GetPriority () > priority)
                {
					previous.AddAfter(new Link(item));
					return;
				}

				previous = current;
				current = previous.GetNext();
			}

			// No higher priority was found, so the item is appended at the end, which also puts
			// ties after the existing equal items.
			previous.AddAfter(new Link(item));
		}

		public void Remove(T item) {
			if (first != null) {
				// This loops because several leading links can match; the head moves forward
				// before the old head is unlinked.
				while (first.GetItem().Equals(item))
				{
					Link temp = first;
					first = temp.GetNext();
					temp.Remove ();

					if (first == null)
					{
						return;
					}
				}

				Link previous = first;
				Link current = previous.GetNext();
				while (current != null) {
					// After a removal, previous stays where it is, so the next check starts at the
					// link that followed the removed one.
					if (current.GetItem().Equals(item)) {
						current.Remove ();
					} else {
						previous = current;
					}

					current = previous.GetNext();
				}
			}
		}

        public IEnumerator<T> GetEnumerator()
        {
            return new Enumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(this);
        }

        private class Enumerator : IEnumerator<T>
        {
            private T current;

            private Link curNode;
            private readonly PriorityChain<T> priorityChainList;
            public Enumerator(PriorityChain<T> priorityChainList)
            {
                this.priorityChainList = priorityChainList;
                current = default(T);
                curNode = priorityChainList.first;
            }

            public T Current
            {
                get { return current; }
            }

            public void Dispose()
            {
            }

            object IEnumerator.Current
            {
                get { return current; }
            }

            /// <summary>
            /// The next link is captured before the item is returned, so removing the current item
            /// during iteration does not break the walk.
            /// </summary>
            public bool MoveNext()
            {
                if (curNode != null)
                {
                    current = curNode.GetItem();
                    curNode = curNode.GetNext();
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Starts again from the chain's current head.
            /// </summary>
            public void Reset()
            {
                current = default(T);
                curNode = priorityChainList.first;
            }
        }
    }
}
