/*
 * Runs the plate-reading console through PlateImages.Console. Its reply is the printed line
 * followed by a status, 0 for a read plate and 1 for each error. Cases checked are a good plate
 * image, a missing argument, a file that is not an image, and an image with no plate.
 */
using System;
using System.IO;
using EVDERIX.Tests.Support;
using Xunit;

namespace EVDERIX.Tests
{
    public class CalteLixConsoleTests
    {
        [Fact]
        public void PrintsThePlateOrTheEngineError()
        {
            var plate = PlateImages.RandomPlate();
            // The file name holds a space, which is why each path is passed in quotes as a single
            // argument.
            var file = Path.Combine(Modules.WorkDir, "placa " + Guid.NewGuid().ToString("N") + ".jpg");
            File.WriteAllBytes(file, PlateImages.Jpeg(plate));
            Assert.Equal(new[] { "PLACA: " + plate, "0" }, PlateImages.Console("\"" + file + "\""));

            Assert.Equal(new[] { "ERROR: parameter not found", "1" }, PlateImages.Console(""));

            // Text saved under a .jpg name fails at image reading, before plate identification.
            File.WriteAllText(file, "PLACA: ABC1234");
            Assert.Equal(new[] { "ERROR: Problema na leitura da imagem fornecida. Erro: SLPR_BAD_IMAGE", "1" }, PlateImages.Console("\"" + file + "\""));

            File.WriteAllBytes(file, PlateImages.Jpeg(""));
            Assert.Equal(new[] { "ERROR: Problema na identificação da placa a partir da imagem fornecida. Erro: SLPR_BAD_IMAGE", "1" }, PlateImages.Console("\"" + file + "\""));
        }
    }
}
