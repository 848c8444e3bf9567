/*
 * Gives the shape of the JSON reply to the status request: a list whose first Status entry
 * HttpWorker reads. HttpWorker picks r1 to r8 by building the name from r plus the relay number,
 * so those property names must stay as they are.
 */
using System.Collections.Generic;

namespace Lorrara.EVDERIX.Clp.DigitaqWebserver2
{
    public class StatusRele
    {
        public List<Status> status { get; set; }
    }
    public class Status
    {
        public int r1 { get; set; }
        public int r2 { get; set; }
        public int r3 { get; set; }
        public int r4 { get; set; }
        public int r5 { get; set; }
        public int r6 { get; set; }
        public int r7 { get; set; }
        public int r8 { get; set; }
        public int e0 { get; set; }
        public int e1 { get; set; }
        public int e2 { get; set; }
        public int e3 { get; set; }
        public int tr { get; set; }
    }
}
