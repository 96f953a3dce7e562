// Stand-in for PListNet.Nodes (PListNet library, not on the registry): working replacement, the property list node types.
using System;
using System.Collections;
using System.Collections.Generic;

namespace PListNet.Nodes
{
    public abstract class PNode
    {
    }

    /// <summary>
    /// This stub's DictionaryNode has only the indexer and TryGetValue; PListNet's DictionaryNode
    /// is a full dictionary of nodes.
    /// </summary>
    public class DictionaryNode : PNode
    {
        private readonly Dictionary<string, PNode> _items = new Dictionary<string, PNode>();

        public PNode this[string key]
        {
            get => _items[key];
            set => _items[key] = value;
        }

        public bool TryGetValue(string key, out PNode value)
        {
            return _items.TryGetValue(key, out value);
        }
    }

    /// <summary>
    /// This stub's ArrayNode has only Add and enumeration; PListNet's ArrayNode is a full list of
    /// nodes.
    /// </summary>
    public class ArrayNode : PNode, IEnumerable<PNode>
    {
        private readonly List<PNode> _items = new List<PNode>();

        public void Add(PNode node)
        {
            _items.Add(node);
        }

        public IEnumerator<PNode> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public abstract class PNode<T> : PNode
    {
        protected PNode(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    public class StringNode : PNode<string>
    {
        public StringNode(string value) : base(value)
        {
        }
    }

    public class RealNode : PNode<double>
    {
        public RealNode(double value) : base(value)
        {
        }
    }

    public class IntegerNode : PNode<long>
    {
        public IntegerNode(long value) : base(value)
        {
        }
    }

    public class BooleanNode : PNode<bool>
    {
        public BooleanNode(bool value) : base(value)
        {
        }
    }

    public class DateNode : PNode<DateTime>
    {
        public DateNode(DateTime value) : base(value)
        {
        }
    }

    public class DataNode : PNode<byte[]>
    {
        public DataNode(byte[] value) : base(value)
        {
        }
    }
}
