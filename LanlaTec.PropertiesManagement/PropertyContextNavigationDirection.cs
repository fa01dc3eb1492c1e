namespace LanlaTec.PropertiesManagement
{
    public enum PropertyContextNavigationDirection
    {
        /// <summary>
        /// The current context.
        /// </summary>
        Current,
        /// <summary>
        /// To the context's parent.
        /// </summary>
        ToParent,
        /// <summary>
        /// From node to node through the tree.
        /// </summary>
        ToRelated,
        /// <summary>
        /// From node to node down the tree.
        /// </summary>
        ToChild
    }
}
