/*
 * Carries a customer's address as plain get/set properties, each over its own private field, with
 * no check or conversion, so any value, null included, passes through as given.
 */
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
		/// <summary>
		/// String fields start as null, so a property never set reads null, not an empty string.
		/// </summary>
		private string sTicket;
		private string sProjectname;
		private string sEntryKey;
		private string sCompanyName;
		private string sSalutation;
		private string sAcademicTitle;
		private string sFirstName;
		private string sLastName;
		private string sJobTitle;
		private string sStreetAddress1;
		private string sStreetAddress2;
		/// <summary>
		/// The ZIP stays a string, so a leading zero survives: 01067 keeps five digits where a
		/// number would give 1067.
		/// </summary>
		private string sZIP;
		private string sCity;
		private string sState;
		private string sCountry;
		/// <summary>
		/// Phone numbers are strings too, keeping signs, spaces and leading zeros as sent.
		/// </summary>
		private string sPhone1;
		private string sPhone2;
		private string sEMail;
		private string sWebAddress;
		private string sLanguage;
		/// <summary>
		/// The newsletter flags start false, so a flag that a client never sets reads false.
		/// </summary>
		private bool bNewsletter1;
		private bool bNewsletter2;
		private bool bNewsletter3;
		private bool bNewsletter4;
		private string sCustomer1;
		private string sCustomer2;

		/// <summary>
		/// Ticket is not among the tblCustomerInfo columns that
		/// LPWebFrontend.GetTblCustomerInfoFields selects.
		/// </summary>
		public string Ticket
		{
			get { return sTicket; }
			set { sTicket = value; }
		}
		public string Projectname
		{
			get { return sProjectname; }
			set { sProjectname = value; }
		}
		/// <summary>
		/// EntryKey's capital K differs from the Entrykey of tblWASActivation in the activation
		/// SQL, but GetTblCustomerInfoFields names the column EntryKey as here.
		/// </summary>
		public string EntryKey
		{
			get { return sEntryKey; }
			set { sEntryKey = value; }
		}
		public string CompanyName
		{
			get { return sCompanyName; }
			set { sCompanyName = value; }
		}
		public string Salutation
		{
			get { return sSalutation; }
			set { sSalutation = value; }
		}
		public string AcademicTitle
		{
			get { return sAcademicTitle; }
			set { sAcademicTitle = value; }
		}
		public string FirstName
		{
			get { return sFirstName; }
			set { sFirstName = value; }
		}
		public string LastName
		{
			get { return sLastName; }
			set { sLastName = value; }
		}
		public string JobTitle
		{
			get { return sJobTitle; }
			set { sJobTitle = value; }
		}
		public string StreetAddress1
		{
			get { return sStreetAddress1; }
			set { sStreetAddress1 = value; }
		}
		public string StreetAddress2
		{
			get { return sStreetAddress2; }
			set { sStreetAddress2 = value; }
		}
		public string ZIP
		{
			get { return sZIP; }
			set { sZIP = value; }
		}
		public string City
		{
			get { return sCity; }
			set { sCity = value; }
		}
		public string State
		{
			get { return sState; }
			set { sState = value; }
		}
		public string Country
		{
			get { return sCountry; }
			set { sCountry = value; }
		}
		public string Phone1
		{
			get { return sPhone1; }
			set { sPhone1 = value; }
		}
		public string Phone2
		{
			get { return sPhone2; }
			set { sPhone2 = value; }
		}
		/// <summary>
		/// The lower-case e matches the column eMail in the select lists of
		/// GetTblCustomerInfoFields and LPWASViewAndModify.
		/// </summary>
		public string eMail
		{
			get { return sEMail; }
			set { sEMail = value; }
		}
		public string WebAddress
		{
			get { return sWebAddress; }
			set { sWebAddress = value; }
		}
		public string Language
		{
			get { return sLanguage; }
			set { sLanguage = value; }
		}
		public bool Newsletter1
		{
			get { return bNewsletter1; }
			set { bNewsletter1 = value; }
		}
		public bool Newsletter2
		{
			get { return bNewsletter2; }
			set { bNewsletter2 = value; }
		}
		public bool Newsletter3
		{
			get { return bNewsletter3; }
			set { bNewsletter3 = value; }
		}
		public bool Newsletter4
		{
			get { return bNewsletter4; }
			set { bNewsletter4 = value; }
		}
		public string Customer1
		{
			get { return sCustomer1; }
			set { sCustomer1 = value; }
		}
		/// <summary>
		/// Like each setter here, it stores the value as given, with no trimming or length check.
		/// </summary>
		public string Customer2
		{
			get { return sCustomer2; }
			set { sCustomer2 = value; }
		}
	}
}
