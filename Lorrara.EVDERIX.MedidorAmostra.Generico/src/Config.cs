/*
 * Holds one reader's settings: the folder of XML files to scan, the format string that becomes the
 * XPath 2 query, and how many days back a file still counts. The constructor sets Path and String
 * to null, so GenericReader.Status reports false until a configuration supplies a path.
 */
using System;

namespace Lorrara.EVDERIX.MedidorAmostra.Generico
{
    public class Config
    {
        private string _path = String.Empty;
        private string _string = String.Empty;
        private int _tempoLeitura = 1;

        public Config()
        {
            this.Path = null;
            this.String = null;
            this.TempoLeitura = 1;
        }
        public string Path
        {
            get
            {
                return this._path;
            }
            set
            {
                this._path = value;
            }
        }

        public string String
        {
            get
            {
                return this._string;
            }
            set
            {
                this._string = value;
            }
        }

        public int TempoLeitura
        {
            get
            {
                return this._tempoLeitura;
            }
            set
            {
                this._tempoLeitura = value;
            }
        }
    }
}
