/*
 * Holds VideoDevice, the device number passed to Capture, which defaults to zero.
 */
namespace Lorrara.EVDERIX.Camera.DirectShow
{
    public class Config
    {
        public Config()
        {
            VideoDevice = 0;
        }

        public int VideoDevice { get; set; }
    }
}
