/*
 * Caches users read through ConfigTools.LoadUsuarios in a static list. The Usuarios getter fills
 * the list on first use, and LoadUsuarios rebuilds it. Each configuration element's inner text is
 * parsed as a params document to read codigo, senha and inativo. Check finds users while ignoring
 * case, and it rejects a login by throwing FaultException, never by returning false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Lorrara.EVDERIX.Lib
{
    public static class UsuarioController
    {
        private static List<UsuarioWebService> _usuarios;
        public static List<UsuarioWebService> Usuarios
        {
            get
            {
                if (_usuarios == null)
                {
                    LoadUsuarios();
                }
                return _usuarios;
            }
        }

        public static List<UsuarioWebService> UsuariosAtivos
        {
            get { return Usuarios.Where(x => ! x.Inativo).ToList(); }
        }

        public static void LoadUsuarios()
        {
            _usuarios = new List<UsuarioWebService>();
            var argsXml = ConfigTools.LoadUsuarios();

            if (argsXml == null)
            {
                return;
            }

            // _usuarios is already set at this point, so GetUsuario searches the list being built.
            // A repeated codigo, even in a different case, updates the earlier entry, and the last
            // values win.
            foreach (XmlElement node in argsXml)
            {
                var data = System.Text.Encoding.UTF8.GetBytes(node.InnerText);
                var cd = XMLTools.extractStringParam(data, "codigo");
                var user = GetUsuario(cd);
                if (user == null)
                {
                    user = new UsuarioWebService { Codigo = cd };
                    _usuarios.Add(user);
                }
                user.SenhaCripto = XMLTools.extractStringParam(data, "senha");
                // Any text other than true or false, such as 1, or a missing tag reads as false,
                // which leaves the user active.
                user.Inativo = XMLTools.extractBooleanParam(data, "inativo");
            }
        }

        public static UsuarioWebService GetUsuario(string cdUsuario)
        {
            return Usuarios.FirstOrDefault(x => x.Codigo.ToUpper().Equals(cdUsuario.ToUpper()));
        }

        public static bool Check(string cdUsuario, string senha)
        {
            // When no user is active, including when the configuration yields null, any name and
            // password pass.
            if (UsuariosAtivos.Count == 0)
            {
                return true;
            }

            var user = GetUsuario(cdUsuario);
            if (user == null)
            {
                throw new System.ServiceModel.FaultException("Usuário não encontrado");
            }

            if (! user.SenhaCripto.Equals(UsuarioWebService.CalculateMD5Hash(senha)))
            {
                throw new System.ServiceModel.FaultException("Senha incorreta");
            }

            if (user.Inativo)
            {
                throw new System.ServiceModel.FaultException("Usuário está inativo");
            }

            return true;
        }
    }
}
