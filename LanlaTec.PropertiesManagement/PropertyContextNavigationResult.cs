namespace LanlaTec.PropertiesManagement
{
    public class PropertyContextNavigationResult
    {
        /// <summary>
        /// Context found
        /// </summary>
        public PropertyContext ContextFound { get; set; }

        /// <summary>
        /// hop from current context to the context found
        /// </summary>
        public int NumberOfHops { get; set; }
    }
}
