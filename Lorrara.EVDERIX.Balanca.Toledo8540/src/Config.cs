namespace Lorrara.EVDERIX.Balanca.Toledo8540
{
    public class Config
    {
        /// <summary>
        /// Default address used until setConfig supplies one.
        /// </summary>
        private string _ip = "127.0.0.1";

        public string Ip
        {
            get { return _ip; }
            set { _ip = value; }
        }
    }
}
