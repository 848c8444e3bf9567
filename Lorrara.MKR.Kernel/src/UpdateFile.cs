/*
 * Pairs a file name on the update server with the relative path that file is written to locally.
 */
using System.Xml.XPath;
using Lorrara.MKR.Kernel.Utils;
using Lorrara.MKR.Kernel.Model;
using CommonsUpdate;

namespace Lorrara.MKR.Kernel
{
    public class UpdateFile
    {
        public string name { get; set; }

        public string local { get; set; }

        public override string ToString() {
            return name;
        }
    }
}
