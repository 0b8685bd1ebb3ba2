/*
 * Holds the body parsed from the password change and lost-password replies; the object-typed
 * members accept any JSON value, and Errors, HasErrors and HasWarnings carry the problems the
 * service reports.
 */
using System.Collections.Generic;

namespace SydeVex.Models
{
    public class ChangePasswordResponse
    {
        public string UserName { get; set; }
        public object LastEightAccountId { get; set; }
        public object Email { get; set; }
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
        public object SecurityQuestions { get; set; }
        public List<Error> Errors { get; set; }
        public bool HasErrors { get; set; }
        public bool HasWarnings { get; set; }
    }
}
