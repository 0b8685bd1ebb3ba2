/*
 * Holds one error: its ErrorDtoType, message text and date.
 */
using SydeVex.Enums;
using System;

namespace SydeVex.Dtos
{
	public class ErrorDto
	{
		public ErrorDtoType Type { get; set; }
		public string Message { get; set; }
		public DateTime Date { get; set; }
	}
}
