// Stand-in for Nordetra, the maker's framework (see README.md): a cache with absolute expiry and a tree node.
using System;
using System.Collections.Generic;

namespace Nordetra
{
    public enum CacheMode
    {
        Absolute,
    }

    public class Cache<TKey, TValue>
    {
        private readonly Dictionary<TKey, KeyValuePair<DateTime, TValue>> _items = new Dictionary<TKey, KeyValuePair<DateTime, TValue>>();

        public Cache(CacheMode mode)
        {
            Mode = mode;
        }

        public CacheMode Mode { get; private set; }

        public TValue this[TKey key]
        {
            get
            {
                lock (_items)
                {
                    KeyValuePair<DateTime, TValue> item;
                    if (!_items.TryGetValue(key, out item) || item.Key <= DateTime.UtcNow)
                    {
                        _items.Remove(key);
                        throw new KeyNotFoundException();
                    }
                    return item.Value;
                }
            }
        }

        public void Set(TKey key, TValue value, TimeSpan duration)
        {
            lock (_items)
            {
                _items[key] = new KeyValuePair<DateTime, TValue>(DateTime.UtcNow + duration, value);
            }
        }
    }

    public class TreeNode<T>
    {
        public TreeNode(T value)
        {
            Value = value;
            Children = new List<TreeNode<T>>();
        }

        public T Value { get; private set; }
        public TreeNode<T> Parent { get; set; }
        public List<TreeNode<T>> Children { get; private set; }

        /// <summary>
        /// The root of the node's tree.
        /// </summary>
        public object Tree
        {
            get { return Parent == null ? this : Parent.Tree; }
        }
    }
}
