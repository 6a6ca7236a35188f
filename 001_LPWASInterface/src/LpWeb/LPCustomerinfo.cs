using System;

namespace LpWeb
{
	/// <summary>
	/// The customer's address that a client sends with SendCustomerinfo. Projectname and EntryKey
	/// name the activation it belongs to, Ticket is checked as a request's. The other properties
	/// are stored in the tblCustomerInfo columns of their names.
	/// </summary>
	public class LPCustomerinfo
	{
		public string Ticket { get; set; }
		public string Projectname { get; set; }
		public string EntryKey { get; set; }
		public string CompanyName { get; set; }
		public string Salutation { get; set; }
		public string AcademicTitle { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string JobTitle { get; set; }
		public string StreetAddress1 { get; set; }
		public string StreetAddress2 { get; set; }
		public string ZIP { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string Country { get; set; }
		public string Phone1 { get; set; }
		public string Phone2 { get; set; }
		public string eMail { get; set; }
		public string WebAddress { get; set; }
		public string Language { get; set; }
		public bool Newsletter1 { get; set; }
		public bool Newsletter2 { get; set; }
		public bool Newsletter3 { get; set; }
		public bool Newsletter4 { get; set; }
		public string Customer1 { get; set; }
		public string Customer2 { get; set; }
	}
}
