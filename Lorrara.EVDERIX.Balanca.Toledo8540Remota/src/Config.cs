namespace Lorrara.EVDERIX.Balanca.Toledo8540Remota
{
    public class Config
    {
        private string _ip = "127.0.0.1";
        private int _port = 8540;
        /// <summary>
        /// Seconds. IpReader sleeps IdleTime × 1000 ms before closing the connection, and a value
        /// of 0 or below starts no closing task.
        /// </summary>
        private int _idleTime = 60;

        public string Ip
        {
            get { return _ip; }
            set { _ip = value; }
        }
        public int Port 
        {
            get { return _port; }
            set { _port = value; }
        }
        public int IdleTime
        {
            get { return _idleTime; }
            set { _idleTime = value; }
        }
    }
}
