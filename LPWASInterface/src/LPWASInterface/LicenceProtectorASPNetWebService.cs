using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

using LpWeb;

namespace LPWASInterface.LPWASService
{
	/// <summary>
	/// The SOAP client of the own service LpWeb.LpWs (document/literal), written by hand over the
	/// service's types LpWeb.LPRequest and LpWeb.LPResult; the caller sets Url (AppSetting
	/// WebServiceURL, e.g. http://127.0.0.1:8080/LpWs.asmx).
	/// </summary>
	[WebServiceBinding(Name = "LicenceProtector-ASP.Net-WebServiceSoap", Namespace = LicenceProtectorASPNetWebService.Ns)]
	public class LicenceProtectorASPNetWebService : SoapHttpClientProtocol
	{
		public const string Ns = "http://www.licence-vendor.example/";

		[SoapDocumentMethod(Ns + "ActivateModule", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public LPResult ActivateModule(LPRequest request)
		{
			return (LPResult)Invoke("ActivateModule", new object[] {request})[0];
		}

		[SoapDocumentMethod(Ns + "Acknowledge", RequestNamespace = Ns, ResponseNamespace = Ns, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
		public int Acknowledge(string ticket, int ackID, bool ok)
		{
			return (int)Invoke("Acknowledge", new object[] {ticket, ackID, ok})[0];
		}
	}
}
