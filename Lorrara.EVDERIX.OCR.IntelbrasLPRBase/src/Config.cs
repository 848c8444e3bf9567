namespace Lorrara.EVDERIX.OCR.IntelbrasLPRBase
{
    /// <summary>Connection settings of an LPR camera: address, SDK port, credentials and video channel.</summary>
    public class Config
    {
        public string ip, usuario, senha;
        public int porta, canal;
    }
}
