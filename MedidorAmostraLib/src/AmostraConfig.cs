namespace Lorrara.EVDERIX.MedidorAmostra.Lib
{
    /// <summary>How the line of a value is found: by its number, or as the line holding SearchText.</summary>
    public enum TypeSearch { Linha = 0, Texto = 1 }

    /// <summary>Where the value lies from SearchText in its line.</summary>
    public enum TypePosition { Depois = 0, Antes = 1 }

    /// <summary>
    /// One value of the meter's text, stored under Key. The line is Line (TypeSearch.Linha) or the line holding
    /// SearchText moved by Line lines (TypeSearch.Texto); on the line, the text after or before SearchText
    /// (SearchPosition), from StartIndex for LengthCaracters characters (0: to the end), cut at Delimiter.
    /// </summary>
    public class AmostraConfig
    {
        public string Key { get; set; }
        public string Delimiter { get; set; }
        public string SearchText { get; set; }
        public int LengthCaracters { get; set; }
        public int Line { get; set; }
        public int StartIndex { get; set; }
        public int QtdeCasasDecimaisCaptura { get; set; }
        public TypePosition SearchPosition { get; set; }
        public TypeSearch TypeSearch { get; set; }
    }
}
