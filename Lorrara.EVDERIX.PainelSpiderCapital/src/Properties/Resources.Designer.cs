namespace Lorrara.EVDERIX.PainelSpiderCapital.Properties
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Resources;
    using System.Runtime.CompilerServices;

    /// <summary>
    ///   Uma classe de recurso concretizada de maneira rígida e utilizada para pesquisar strings localizadas, etc.
    /// </summary>
    // Essa classe foi gerada automaticamente pela classe StronglyTypedResourceBuilder
    // através de uma ferramenta como ResGen ou Visual Studio.
    // Para adicionar ou remover um associado, edite o arquivo .ResX e execute ResGen novamente
    // com a opção /str, ou recrie o projeto do VS.
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), DebuggerNonUserCode, CompilerGenerated]
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        ///   Gets o cache de instância da ResourceManager armazenada nesta classe.
        ///   <returns>Uma instância de ResourceManager armazenada em cache e usada por esta classe.</returns>
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get 
            {
                if ((object.ReferenceEquals(resourceMan, null))) 
                {
                    var temp = new System.Resources.ResourceManager("Lorrara.EVDERIX.PainelSpiderCapital.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Sobrescreve a propriedade CurrentUICulture do thread atual para todas as
        ///   pesquisas de recurso de gerenciamento usando esta classe de recurso fortemente tipada.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }
    }
}
