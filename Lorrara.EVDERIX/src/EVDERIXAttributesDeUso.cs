/*
 * These attributes carry a command method's request and response parameter names. fillActions
 * reads Params by reflection and writes each item's ToString as a param name.
 */
namespace Lorrara.EVDERIX
{
using System;

    public class EVDERIXCmdResponseParamsAttribute : Attribute
    {
        private object[] parms;

        public object[] Params
        {
            get
            {
                return parms;
            }
        }

        /// <summary>
        /// The array is kept as passed, so ("a", 1) stores {"a", 1}. With no arguments Params is an
        /// empty array.
        /// </summary>
        public EVDERIXCmdResponseParamsAttribute(params object[] parms)
        {
	        this.parms = parms;
        }
    }

    public class EVDERIXCmdRequestParamsAttribute : Attribute
    {
        private object[] parms;

        public object[] Params
        {
            get
            {
                return parms;
            }
        }

        public EVDERIXCmdRequestParamsAttribute(params object[] parms)
        {
            this.parms = parms;
        }
    }
}
