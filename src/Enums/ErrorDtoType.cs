/*
 * Severity of an error entry: Warning is 0, Error is 1.
 */
namespace SydeVex.Enums
{
    public enum ErrorDtoType
    {
        /// <summary>
        /// Warning
        /// </summary>
        Warning,

        /// <summary>
        /// Error 
        /// </summary>
        Error
    }
}
