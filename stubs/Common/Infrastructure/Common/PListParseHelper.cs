// Stand-in for Common.Infrastructure.Common.PListParseHelper (outside framework): working replacement, typed reads from PListNet nodes.
using System.Linq;
using PListNet.Nodes;

namespace Common.Infrastructure.Common
{
    public static class PListParseHelper
    {
        /// <summary>
        /// The string under key, or null when the key is absent or holds another node type.
        /// </summary>
        public static string GetValueStringNode(this DictionaryNode node, string key)
        {
            return node.TryGetValue(key, out PNode value) ? (value as StringNode)?.Value : null;
        }

        /// <summary>
        /// The real under key, or 0 when the key is absent or holds another node type.
        /// </summary>
        public static double GetValueRealNode(this DictionaryNode node, string key)
        {
            return node.TryGetValue(key, out PNode value) && value is RealNode real ? real.Value : 0;
        }

        /// <summary>
        /// The first dictionary in the array whose string under key equals value, or null.
        /// </summary>
        public static DictionaryNode SelectNodeFromArray(ArrayNode array, string key, string value)
        {
            return array.OfType<DictionaryNode>().FirstOrDefault(node => node.GetValueStringNode(key) == value);
        }
    }
}
