namespace LanlaTec.Common.Validation
{
    /// <summary>
    /// Interface for objects supporting validation
    /// </summary>
    public interface IValidatable
    {
        /// <summary>
        /// Gets id for object to use when validating - id may be empty/null if domain object is a new, unsaved object
        /// </summary>
        /// <returns>Id of object, e.g. db id</returns>
        string GetValidationId();

        /// <summary>
        /// Runs validation for instance and gets the results (may also be internal form validation)
        /// </summary>
        /// <returns>A ValidationResult with messages, or a ValidationResult with no ValidationMessages, if validation has been ok</returns>
        ValidationResult Validate();
    }
}
