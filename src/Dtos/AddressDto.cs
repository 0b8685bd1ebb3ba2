/*
 * Carries one address as plain data: its AddressType with a text description, postal fields, id
 * and audit stamps, and support fields for responses.
 */
using System.Collections.Generic;
using SydeVex.Enums;

namespace SydeVex.Dtos
{
	public class AddressDto
	{
		public AddressType Type { get; set; }
		public string TypeDescription { get; set; }
		public string Line1 { get; set; }
		public string Line2 { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Zipcode { get; set; }
		public string Country { get; set; }
		public string Id { get; set; }
		public System.DateTime CreatedDate { get; set; }
		public System.DateTime ModifiedDate { get; set; }
		public string ModifiedBy { get; set; }

		#region Support Properties
		/// <summary>
		/// Paging counts and error and warning flags that accompany a response.
		/// </summary>
		public int PageNumber { get; set; }
		public int ItemsPerPage { get; set; }
		public int TotalPages { get; set; }
		public List<ErrorDto> Errors { get; set; }
		public bool HasErrors { get; set; }
		public bool HasWarnings { get; set; }
		#endregion
	}
}
