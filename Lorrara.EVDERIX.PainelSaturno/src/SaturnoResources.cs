/*
 * Holds the fixed catalogue of panel options. Each entry is itself a SaturnoResources with a Tipo
 * group, a Valor code sent to the panel, a ValorExib name that requests use, and optional Ascent
 * and Descent metrics. GetResources builds the list once, in the order line count, fonts, colours,
 * arrows, and caches it. IpReader looks entries up by ValorExib with FirstOrDefault, so a repeated
 * name would always resolve to its earliest entry. Valor codes repeat between fonts and arrows,
 * and since lookups go by ValorExib, that repetition causes no clash.
 */
using Lorrara.EVDERIX.Lib;
using System.Collections.Generic;

namespace Lorrara.EVDERIX.PainelSaturno
{
    public class SaturnoResources : DeviceResourcesImpl<SaturnoResources>
    {
        /// <summary>
        /// Filled by the first GetResources call and returned unchanged afterwards, so changes made
        /// to the returned list persist for later lookups.
        /// </summary>
        private List<SaturnoResources> _resources;

        public override string Tipo { get; set; }
        public override string Valor { get; set; }
        public override string ValorExib { get; set; }
        /// <summary>
        /// For fonts, this is added to the running line offset in IpReader. For arrows, it is sent
        /// as a four-digit hex size, so 32 becomes 0020.
        /// </summary>
        public int Ascent { get; set; }
        /// <summary>
        /// Added to the following line's offset in IpReader. It stays zero for the line count,
        /// colour and arrow entries, which do not set it.
        /// </summary>
        public int Descent { get; set; }

        /// <summary>
        /// Builds 39 entries on the first call: one line count, 29 fonts, three colours and six
        /// arrows.
        /// </summary>
        public override List<SaturnoResources> GetResources()
        {
            // Later calls return the same list, so the order and count fixed below are what every
            // lookup sees.
            if (_resources != null)
                return _resources;

            _resources = new List<SaturnoResources>();
            GetLinesResources(ref _resources);
            GetFontResources(ref _resources);
            GetColorsResources(ref _resources);
            GetTrafficLightsResources(ref _resources);

            return _resources;
        }

        /// <summary>
        /// A single QTDE_LINHAS entry with value 3, matching the three message slots that IpReader
        /// fills in MontaComandoMultilinhas.
        /// </summary>
        private void GetLinesResources(ref List<SaturnoResources> resources)
        {
            SaturnoResources resource = new SaturnoResources
            {
                Tipo = "QTDE_LINHAS",
                Valor = "3",
                ValorExib = "3"
            };

            resources.Add(resource);
        }

        /// <summary>
        /// Fonts carry codes 00 to 1C in ascending order. IpReader sends Valor as the two-digit
        /// font code and uses Ascent and Descent for spacing, so fonts with equal metrics stack
        /// identically. With 4x6 on every line, the offsets would be 8, 15 and 22, sent as 0008,
        /// 000F and 0016.
        /// </summary>
        private void GetFontResources(ref List<SaturnoResources> resources)
        {
            SaturnoResources resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "00",
                ValorExib = "4x6",
                Ascent = 5,
                Descent = 1
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "01",
                ValorExib = "5x7",
                Ascent = 6,
                Descent = 1
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "02",
                ValorExib = "5x8",
                Ascent = 7,
                Descent = 1
            };

            resources.Add(resource);

            // 6x9 keeps the Ascent of 7 used by 5x8 but raises Descent to 2, so only the line
            // after it moves further down.
            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "03",
                ValorExib = "6x9",
                Ascent = 7,
                Descent = 2
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "04",
                ValorExib = "6x10",
                Ascent = 8,
                Descent = 2
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "05",
                ValorExib = "6x12",
                Ascent = 10,
                Descent = 2
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "06",
                ValorExib = "6x13",
                Ascent = 11,
                Descent = 2
            };

            resources.Add(resource);

            // Names that add B or O to a base size, as here and in the next entry, repeat that
            // size's Ascent and Descent, so choosing them changes only the font code.
            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "07",
                ValorExib = "6x13B",
                Ascent = 11,
                Descent = 2
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "08",
                ValorExib = "6x13O",
                Ascent = 11,
                Descent = 2
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "09",
                ValorExib = "7x13",
                Ascent = 11,
                Descent = 2
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "0A",
                ValorExib = "7x13B",
                Ascent = 11,
                Descent = 2
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "0B",
                ValorExib = "7x13O",
                Ascent = 11,
                Descent = 2
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "0C",
                ValorExib = "7x14",
                Ascent = 12,
                Descent = 2
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "0D",
                ValorExib = "7x14B",
                Ascent = 12,
                Descent = 2
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "0E",
                ValorExib = "7x14O",
                Ascent = 12,
                Descent = 2
            };

            resources.Add(resource);

            // 8x13 has Ascent 11 after the 12 of the 7x14 group, so code order does not follow
            // metric order.
            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "0F",
                ValorExib = "8x13",
                Ascent = 11,
                Descent = 2
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "10",
                ValorExib = "8x13B",
                Ascent = 11,
                Descent = 2
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "11",
                ValorExib = "8x13O",
                Ascent = 11,
                Descent = 2
            };

            resources.Add(resource);

            // The 9x15 fonts raise Descent to 3, which pushes the following line one unit further
            // down than after a 7x14 line.
            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "12",
                ValorExib = "9x15",
                Ascent = 12,
                Descent = 3
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "13",
                ValorExib = "9x15B",
                Ascent = 12,
                Descent = 3
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "14",
                ValorExib = "9x18",
                Ascent = 14,
                Descent = 4
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "15",
                ValorExib = "9x18B",
                Ascent = 14,
                Descent = 4
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "16",
                ValorExib = "10x20",
                Ascent = 16,
                Descent = 4
            };

            resources.Add(resource);

            // From F18 on, names take an F prefix and metrics rise faster, up to 32 and 10 for
            // F30.
            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "17",
                ValorExib = "F18",
                Ascent = 20,
                Descent = 6
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "18",
                ValorExib = "F20",
                Ascent = 22,
                Descent = 7
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "19",
                ValorExib = "F22",
                Ascent = 24,
                Descent = 7
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "1A",
                ValorExib = "F24",
                Ascent = 27,
                Descent = 8
            };

            resources.Add(resource);

            // F28 is the fallback when tamMensagem is empty or unknown; a first F28 line sits at
            // offset 2 + 1 + 30 = 33, sent as 0021.
            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "1B",
                ValorExib = "F28",
                Ascent = 30,
                Descent = 9
            };

            resources.Add(resource);

            // Largest font: three F30 lines give offsets 35, 78 and 121, sent as 0023, 004E and
            // 0079.
            resource = new SaturnoResources
            {
                Tipo = "TAMANHO_FONTE",
                Valor = "1C",
                ValorExib = "F30",
                Ascent = 32,
                Descent = 10
            };

            resources.Add(resource);
        }

        /// <summary>
        /// Colour Valor is six hex digits sent right after the font code. BRANCO is the fallback
        /// for an empty or unknown corMensagem, and its code matches the tail of IpReader.FRGB.
        /// </summary>
        private void GetColorsResources(ref List<SaturnoResources> resources)
        {
            SaturnoResources resource = new SaturnoResources
            {
                Tipo = "COR_FONTE",
                Valor = "FFFFFF",
                ValorExib = "BRANCO"
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "COR_FONTE",
                Valor = "FF0000",
                ValorExib = "VERMELHO"
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "COR_FONTE",
                Valor = "00FF00",
                ValorExib = "VERDE"
            };

            resources.Add(resource);
        }

        /// <summary>
        /// IpReader accepts arrow codes 00 to 02 only for an Aberto status and 03 to 05 otherwise.
        /// It sends Ascent as the four-digit size, so 16, 32 and 48 become 0010, 0020 and 0030.
        /// </summary>
        private void GetTrafficLightsResources(ref List<SaturnoResources> resources)
        {
            SaturnoResources resource = new SaturnoResources
            {
                Tipo = "TAM_SEMAFORO",
                Valor = "00",
                ValorExib = "SETA 16px VERDE",
                Ascent = 16
            };

            resources.Add(resource);

            // Fallback for an open status; its Valor 01 equals IpReader's SETA_32px_VERDE
            // constant.
            resource = new SaturnoResources
            {
                Tipo = "TAM_SEMAFORO",
                Valor = "01",
                ValorExib = "SETA 32px VERDE",
                Ascent = 32
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAM_SEMAFORO",
                Valor = "02",
                ValorExib = "SETA 48px VERDE",
                Ascent = 48
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAM_SEMAFORO",
                Valor = "03",
                ValorExib = "SETA 16px VERMELHO",
                Ascent = 16
            };

            resources.Add(resource);

            // Fallback for any other status; its Valor 04 equals IpReader's SETA_32px_VERMELHO
            // constant.
            resource = new SaturnoResources
            {
                Tipo = "TAM_SEMAFORO",
                Valor = "04",
                ValorExib = "SETA 32px VERMELHO",
                Ascent = 32
            };

            resources.Add(resource);

            resource = new SaturnoResources
            {
                Tipo = "TAM_SEMAFORO",
                Valor = "05",
                ValorExib = "SETA 48px VERMELHO",
                Ascent = 48
            };

            resources.Add(resource);
        }
    }
}
