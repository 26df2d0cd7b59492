/*
 * Lets an object expose and set a flag recording whether validation failed.
 */
namespace AlriRa.Teacher.Entity.Validate
{
    public interface IValidationExceptionHandle
    {
        bool HasValidationError { get; set; }
    }
}
