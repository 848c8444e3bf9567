/*
 * Holds one camera's capture settings: the media location (default localhost), the snapshot
 * dimensions, a startup delay in seconds, and whether to keep full image quality.
 */
using System;

namespace Lorrara.EVDERIX.Camera.Vlc
{
    public class Config
    {
        private String _location = "localhost";
        public String Location
        {
            get 
            {
                return _location;
            }
            set 
            {
                _location = value;
            }
        }

        public int Altura { get; set; }
        public int Largura { get; set; }
        public int Delay { get; set; }

        public bool Original { get; set; }
    }
}
