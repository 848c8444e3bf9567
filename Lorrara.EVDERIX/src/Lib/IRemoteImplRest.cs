/*
 * Declares a WCF web contract with three operations: an XML GET at /{resource}/{action}, a JSON
 * operation at /json/{resource}/{action} that accepts any HTTP method and passes its body as a
 * stream, and a bare stream returned from imagem.
 */
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Xml;

namespace Lorrara.EVDERIX.Lib
{
    [ServiceContract]
    public interface IRemoteImplRest
    {
        [OperationContract, WebGet(ResponseFormat = WebMessageFormat.Xml, UriTemplate = "/{resource}/{action}")]
        XmlElement Get(string resource, string action);

        [OperationContract, WebInvoke(Method = "*", ResponseFormat = WebMessageFormat.Json, UriTemplate = "/json/{resource}/{action}")]
        Stream GetJson(string resource, string action, Stream pStream);

        [OperationContract, WebGet(UriTemplate = "imagem", BodyStyle = WebMessageBodyStyle.Bare)]
        System.IO.Stream CarregarImagem();
    }
}
