/*
 * Exposes ModuleFactory.Execute to WCF clients. execute passes a DataRequest straight through. Get
 * and GetJson turn the query string into parameter XML (GetJson also adds the request body) and
 * return the result as XML or as JSON. Every call goes through the shared ModuleFactory instance.
 * CarregarImagem serves a fixed HTML page.
 */
using LicenceControl.Helper;
using Lorrara.EVDERIX.Lib;
using Lorrara.EVDERIX.RemoteProcess;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using System.Web;
using System.Xml;

namespace Lorrara.EVDERIX
{
    /// <summary>
    /// A new RemoteImpl is made for every call, so it keeps no state between requests.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class RemoteImpl : IRemoteProcess, IRemoteImplRest
    {
        [System.MTAThread]
        public DataResponse execute(DataRequest dataRequest)
        {
            return new DataResponse()
            {
                id = dataRequest.id,
                resourceId = dataRequest.resourceId,
                result = String.Empty,
                data = ModuleFactory.GetInstance().Execute(dataRequest.resourceId,
                                 dataRequest.action,
                                 dataRequest.data)
            };
        }

        /// <summary>
        /// Query pairs become the parameter XML. ParseQueryString joins repeated keys, so
        /// ?a=1&amp;a=2 gives a single entry "a" = "1,2" and Add meets no duplicate key.
        /// </summary>
        public XmlElement Get(string resource, string action)
        {
            Dictionary<string, string> parametros = new Dictionary<string, string>();

            if (WebOperationContext.Current != null)
            {
                var query = HttpUtility.ParseQueryString(WebOperationContext.Current.IncomingRequest.UriTemplateMatch.RequestUri.Query);
                foreach (var k in query.Keys)
                {
                    parametros.Add(k.ToString(), query[k.ToString()]);
                }
            }

            byte[] result = ModuleFactory.GetInstance().Execute(resource,
                                                                action,
                                                                XMLTools.GetParamXml(parametros));
            // Execute's bytes are decoded as UTF-8 and parsed, and the root element is returned.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(Encoding.UTF8.GetString(result));

            return xmlDoc.DocumentElement;
        }

        /// <summary>
        /// A null body is replaced by Stream.Null so StreamContent can always be built. The request
        /// content type is copied onto it so the multipart and form checks can inspect it. Query
        /// parameters come first, and the body is added as "body" only when it is not empty and the
        /// query has no key of that name.
        /// </summary>
        public Stream GetJson(string resource, string action, Stream pStream)
        {
            OutgoingWebResponseContext response = WebOperationContext.Current.OutgoingResponse;
            
            string content = null;

            using (StreamContent sc = new StreamContent(pStream ?? Stream.Null))
            {
                Dictionary<string, string> parametros = new Dictionary<string, string>();

                if (WebOperationContext.Current != null)
                {
                    var query = HttpUtility.ParseQueryString(WebOperationContext.Current.IncomingRequest.UriTemplateMatch.RequestUri.Query);
                    foreach (var k in query.Keys)
                    {
                        parametros.Add(k.ToString(), query[k.ToString()]);
                    }
                }

                try
                {
                    if (WebOperationContext.Current.IncomingRequest.ContentType != null)
                    {
                        sc.Headers.Add("Content-Type", WebOperationContext.Current.IncomingRequest.ContentType);
                        if (sc.IsMimeMultipartContent() ||sc.IsFormData())
                        {
                            // Every part with no content type, or a JSON or plain-text type,
                            // overwrites content, so the last such part wins.
                            var strContent = sc.ReadAsMultipartAsync().Result;
                            foreach (var c in strContent.Contents)
                            {
                                if (c.Headers.ContentType == null || c.Headers.ContentType.MediaType == "application/json" || c.Headers.ContentType.MediaType == "text/plain")
                                {
                                    content = c.ReadAsStringAsync().Result;
                                }
                            }
                        }
                        else if (WebOperationContext.Current.IncomingRequest.ContentType == null || sc.Headers.ContentType.MediaType == "application/json" || sc.Headers.ContentType.MediaType == "text/plain")
                        {
                            content = sc.ReadAsStringAsync().Result;
                        }

                        if (!String.IsNullOrEmpty(content) && !parametros.ContainsKey("body"))
                        {
                            parametros.Add("body", content);
                        }

                    }
                }
                catch (Exception e)
                {
                    // A failure while reading the body is logged, and the request goes on with the
                    // query parameters alone.
                    Logger.Log("RemoteImpl", "GetJson", e, System.Diagnostics.EventLogEntryType.Error);
                }

                byte[] result = ModuleFactory.GetInstance().Execute(resource,
                                                                    action,
                                                                    XMLTools.GetParamXml(parametros));
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(Encoding.UTF8.GetString(result));
                // The XML response is converted to JSON and sent with status 200 and CORS headers,
                // even when the XML is an error response.
                string json = JSONTools.XmlToJSON(xmlDoc);

                response.Headers.Add(HttpResponseHeader.CacheControl, "public");
                response.ContentType = "application/json; charset=utf-8";
                response.StatusCode = System.Net.HttpStatusCode.OK;
                response.Headers.Add("Access-Control-Allow-Credentials", "true");
                response.Headers.Add("Access-Control-Allow-Origin", "*");
                response.Headers.Add("Access-Control-Allow-Methods", "*");
                response.Headers.Add("Access-Control-Allow-Headers", "access-control-allow-credentials,access-control-allow-headers,access-control-allow-method,access-control-allow-methods,access-control-allow-origin,idioma,keeplogged,sourceorigem,tokeninfo,username,viewid, params,data, agregado");
                return new MemoryStream(Encoding.UTF8.GetBytes(json));
            }
        }

        /// <summary>
        /// Returns a fixed page whose script sets the image source to a base64 PNG data URI built
        /// from the text in the input box.
        /// </summary>
        public Stream CarregarImagem()
        {
            OutgoingWebResponseContext response = WebOperationContext.Current.OutgoingResponse;

            string html = @"
<html>
    <header>
        <title>Carregar imagem Base64</title>
    </header>
    <body>

    <script>
        function loadImagem(){
	        var image64 = document.getElementById('texto').value;
	        document.getElementById('imagem').setAttribute( 'src', 'data:image/png;base64,' + image64);
        }
    </script>

    <input id=""texto"" />
    <button id=""botao"" type=""button"" onclick=""loadImagem()"">Carregar</button></br>
    <img id=""imagem"" src=""data:image/jpeg;base64,iVBORw0KGgoAAAANSUhEUgAAAAUAAAAFCAYAAACNbyblAAAAHElEQVQI12P4//8/w38GIAXDIBKE0DHxgljNBAAO9TXL0Y4OHwAAAABJRU5ErkJggg=="" />
    </body>

</html>";

            response.Headers.Add(HttpResponseHeader.CacheControl, "public");
            response.ContentType = "text/html";
            response.StatusCode = System.Net.HttpStatusCode.OK;

            return new MemoryStream(Encoding.UTF8.GetBytes(html));
        }
    }
}
