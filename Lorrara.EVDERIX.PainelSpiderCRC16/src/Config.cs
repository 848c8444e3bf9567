namespace Lorrara.EVDERIX.PainelSpiderCRC16
{
    public class Config
    {
        /// <summary>
        /// Recebendo o IP
        /// </summary>
        public string Ip
        {
            get { return _ip; }
            set { _ip = value; }
        }
        /// <summary>
        /// Recebendo a porta do TCPClient 1- 65.535
        /// </summary>
        public int Porta
        {
            get { return _porta; }
            set { _porta = value; }
        }
        /// <summary>
        /// Tamanho do texto no Display (ex.: 5x7, 8x16)
        /// </summary>
        public string Text_Size { get; set; }
        /// <summary>
        /// Tela Fixa Off-On = 0,1
        /// </summary>
        public string Fixed_Screen { get; set; }
        /// <summary>
        /// Velocidade de exibição na tela 0 a 4
        /// </summary>
        public int Speed_Screen { get; set; }

        private string _ip = "localhost";
        private int _porta = 2101;
    }
}
