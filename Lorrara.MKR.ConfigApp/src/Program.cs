using Lorrara.MKR.Kernel.Utils;
using System;
using System.Windows.Forms;

namespace Lorrara.MKR.ConfigApp
{
    /// <summary>The start: opens Config on the kernel's database (the first argument, else the setting).</summary>
    public class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length > 0)
                Tools.DataBase = args[0];
            Application.Run(new Config());
        }
    }
}
