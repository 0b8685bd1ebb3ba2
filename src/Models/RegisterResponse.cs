/*
 * The Register reply: an empty Errors list means the account was created. Error is the error
 * entry the replies carry, the same shape as ErrorDto.
 */
using System.Collections.Generic;
using SydeVex.Dtos;

namespace SydeVex.Models
{
    public class RegisterResponse
    {
        public List<Error> Errors { get; set; }
    }

    public class Error : ErrorDto
    {
    }
}
