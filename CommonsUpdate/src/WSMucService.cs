using System;
using System.ServiceModel;

namespace CommonsUpdate.WSMucService
{
    public enum programType { ONLINE, OFFLINE }

    public enum statusAplicacao { atualizado, falha }

    /// <summary>A product of the MUC with its environments.</summary>
    [Serializable]
    public class produtoFacede
    {
        public string nome;
        public byte[] icon;
        public programType programType;
        public ambienteProdutoFacade[] ambientes;
    }

    /// <summary>An environment of a product: its version in the repository and the folder that holds that version.</summary>
    [Serializable]
    public class ambienteProdutoFacade
    {
        public string nmAmbiente;
        public byte[] icon;
        public string versaoRepositorio;
        public string caminhoRepositorio;
    }

    /// <summary>The MUC web service (SOAP, BasicHttpBinding).</summary>
    [ServiceContract]
    public interface IMucService
    {
        [OperationContract]
        produtoFacede[] getProdutos(string usuario, int grupo);

        [OperationContract]
        void setStatusAmbiente(string usuario, int grupo, string produto, string ambiente, string versao, statusAplicacao status, string log);
    }
}
