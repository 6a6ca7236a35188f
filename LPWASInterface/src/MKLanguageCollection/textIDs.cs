/*
 * Names the text ids of the language file as int constants, grouped into report menu entries,
 * address list columns, and labels and messages. LanguageCollection.getTextForID turns an id into
 * its string key, so each value must equal the id attribute of a text element. An id that the
 * language lacks falls back to the first language's text, and to "" when that lacks it too.
 */
namespace MKLanguageCollection
{
	/// <summary>
	/// Text IDs of the language file used by name. The report names are the IDs by which
	/// LPWASGenerateReport chooses each report's template.
	/// </summary>
	public class textIDs
	{
		/// <summary>
		/// getTextForID(language, REPORTS) looks up the key "33" in that language's texts, then in
		/// the first language's.
		/// </summary>
		public const int REPORTS = 33;
		public const int MENU_LICENCE_ACTIVATION = 76;
		public const int MENU_REACTIVATIONS = 179;
		public const int MENU_REUSED_KEYS = 180;
		public const int MENU_ERR_ACTIVATIONS = 137;
		public const int MENU_SUCC_ACTIVATIONS = 292;
		public const int MENU_ERRONEOUS_REQUESTS = 86;
		public const int MENU_SUCCESSFUL_REQUESTS = 286;
		public const int MENU_MOVED_LIC = 288;
		public const int MENU_LOCKED_LIC = 128;
		public const int MENU_LICENCE_VERIFICATION_CHECKS = 217;
		public const int MENU_LICENCE_REQUESTS = 116;
		public const int MENU_ADDRESSLIST = 214;

		// address list columns (the same ids as LPWASGenerateReport's address list headings)
		public const int COMPNAME = 2100;
		public const int FIRSTNAME = 2101;
		public const int NAME = 2102;
		public const int SALUTATION = 2103;
		public const int ACADTITLE = 2104;
		public const int JOB = 2105;
		public const int STREETADDRESS1 = 2106;
		public const int STREETADDRESS2 = 2107;
		public const int POSTAL_CODE = 2108;
		public const int CITY = 2109;
		public const int STATEPROVINCE = 2110;
		public const int COUNTRY = 2111;
		public const int PHONE1 = 2112;
		public const int PHONE2 = 2113;
		public const int LANGUAGE = 2114;
		public const int WEBSITE = 2115;
		public const int NEWSLETTER1 = 2116;
		public const int NEWSLETTER2 = 2117;
		public const int NEWSLETTER3 = 2118;
		public const int NEWSLETTER4 = 2119;
		public const int CUSTOMER1 = 2120;
		public const int CUSTOMER2 = 2121;
		public const int ENTRYKEY = 2122;
		public const int PROJECTNAME = 2123;
		/// <summary>
		/// EMAIL 2124 ends a run of ids without gaps that starts at COMPNAME 2100.
		/// </summary>
		public const int EMAIL = 2124;

		// labels and messages
		public const int ISLOCKED = 35;
		public const int CUSTOMERNAME = 38;
		public const int WRONGTYPEBOOLED = 60;
		public const int WRONGTYPEINT = 61;
		public const int RESULT = 69;
		public const int PROJECT = 85;
		public const int LOCALTIME2 = 380;
		public const int LOCALTIME3 = 381;
		/// <summary>
		/// SEARCHBYFIELD to MUSTBEEARLIER take the consecutive ids 382 to 388.
		/// </summary>
		public const int SEARCHBYFIELD = 382;
		public const int SEARCHCONDITION = 383;
		public const int VALUE = 384;
		public const int SEARCHCRITHEAD = 385;
		public const int SEARCH = 386;
		public const int EXPORT = 387;
		public const int MUSTBEEARLIER = 388;
		/// <summary>
		/// WRONGTYPEDATE 389 follows MUSTBEEARLIER, while WRONGTYPEBOOLED and WRONGTYPEINT sit
		/// apart at 60 and 61.
		/// </summary>
		public const int WRONGTYPEDATE = 389;
	}
}
