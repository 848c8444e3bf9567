/*
 * Tests the generic sample-meter module, which finds a sample's value in the result files of a
 * folder by filling a query with the sample id. The test writes three results, stores the
 * configuration and reads it back, checks the type and status, and starts capture. It then asks
 * for existing and missing ids and stops capture.
 */
using System.IO;
using Devices;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class MedidorAmostraGeneTests
    {
        private const string Id = "{C90EFD1D-B33E-4B0E-BB74-0C61D64AC41F}";

        public MedidorAmostraGeneTests()
        {
            Modules.Load("Lorrara.EVDERIX.MedidorAmostra.Generico.dll");
        }

        [Fact]
        public void ConfigRoundTripsAndTheSampleIsFoundInTheResultFiles()
        {
            var files = new SampleFiles(Path.Combine(Modules.WorkDir, "resultados-gen"));
            files.Write("A17", "12.9");
            files.Write("B02", "15.1");
            files.Write("B03", "<0.5");
            // The sample id fills {0}, e.g. B02 gives //Amostra[Id='B02']/Umidade, which selects
            // "15.1".
            const string query = "//Amostra[Id='{0}']/Umidade";
            Assert.Equal("OK", Modules.Execute(Id, "SET_CONFIG", "device_id", "gen1", "path", files.Folder, "string", query, "tempoLeitura", "1")["status"]);
            var config = Modules.Execute(Id, "GET_CONFIG", "device_id", "gen1");
            Assert.Equal(new[] { files.Folder, query, "1" }, new[] { config["path"], config["string"], config["tempoLeitura"] });
            Assert.Equal("MEDIDOR_AMOSTRA", Modules.Execute(Id, "GET_INFO", "device_id", "gen1")["deviceType"]);
            Assert.Equal("1", Modules.Execute(Id, "GET_STATUS", "device_id", "gen1")["status"]);
            Assert.Equal("OK", Modules.Execute(Id, "INICIAR_CAPTURA", "device_id", "gen1")["status"]);

            var resultado = Modules.Execute(Id, "GET_RESULTADO", "device_id", "gen1", "id_amostra", "B02");
            Assert.Equal("15.1", resultado.Xml.SelectSingleNode("//result[@name='resultado']/param[@name='resultado']").InnerText);
            resultado = Modules.Execute(Id, "GET_RESULTADO", "device_id", "gen1", "id_amostra", "B03");
            // "<0.5" comes back unchanged as text, with no numeric parsing.
            Assert.Equal("<0.5", resultado.Xml.SelectSingleNode("//result[@name='resultado']/param[@name='resultado']").InnerText);
            // GET_ULTIMO answers with the device id that was asked for.
            Assert.Equal("gen1", Modules.Execute(Id, "GET_ULTIMO", "device_id", "gen1")["device_id"]);
            // An id found in no file ends with an error about the capture time being exceeded, not
            // with an empty result.
            Assert.Contains("Tempo de captura excedido", Modules.Execute(Id, "GET_RESULTADO", "device_id", "gen1", "id_amostra", "C99").Error);
            Assert.Equal("OK", Modules.Execute(Id, "PARAR_CAPTURA", "device_id", "gen1")["status"]);
        }
    }
}
