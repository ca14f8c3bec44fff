namespace LANVELIN.Json
{
    /// <summary>
    /// The kind of value a Node holds; a new Node is the null node.
    /// </summary>
    public enum NodeType
    {
        NullNode,
        BooleanNode,
        NumberNode,
        StringNode,
        ArrayNode,
        ObjectNode
    }
}
