using System;
using System.Collections.Generic;
using Lorrara.EVDERIX.Lib;

namespace Lorrara.EVDERIX.MedidorAmostra.Lib
{
    /// <summary>One sample read from the meter: when, the text it came from (md5 of it) and its values.</summary>
    public class Amostra
    {
        public DateTime data { get; set; }
        public string md5 { get; set; }
        public string buffer { get; set; }
        public List<ParmsAux> valores { get; set; } = new List<ParmsAux>();
    }
}
