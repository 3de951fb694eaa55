using Veltatec.Base.Utils;
using Veltatec.NFe.Model.Enums;
using System;
using System.Linq;

namespace Veltatec.NFe.Client.Servicos
{
    /// <summary>
    /// Factory para criar uma instancia do Pacote de Liberação desejado.
    /// </summary>
    public static class SefazServicoFactory
    {
        /// <summary>
        /// Cria o Webservice da versão do Pacote de Liberação, com as configurações utilizando como base o e-mail (Produção) que foi enviado para a SEFAZ para a liberação do Pacote de Liberação.        
        /// </summary>                               
        public static ISefazServico CreateService(int pacoteLiberacao, string uf, string serverPath, bool isGravarLogRequestResponse = false)
        {
            // Always targets the production environment. The integer is cast straight to
            // PacoteLiberacao without a range check, so an undefined value falls through to the
            // default branch below.
            return SefazServicoFactory.CreateService((PacoteLiberacao)pacoteLiberacao, TipoAmbiente.Producao, Convert.ToString(uf), serverPath, isGravarLogRequestResponse);
        }

        /// <summary>
        /// Cria o Webservice da versão do Pacote de Liberação, com as configurações utilizando como base o e-mail (Homologação ou Produção) que foi enviado para a SEFAZ para a liberação do Pacote de Liberação.
        /// </summary>                                                       
        public static ISefazServico CreateService(int pacoteLiberacao, int ambiente, string uf, string serverPath, bool isGravarLogRequestResponse = false)
        {
            // Both integers are cast without validation. An ambiente of 0 is rejected only later,
            // by the SefazServicoPL_009 constructor.
            return SefazServicoFactory.CreateService((PacoteLiberacao)pacoteLiberacao, (TipoAmbiente)ambiente, uf, serverPath, isGravarLogRequestResponse);
        }
        
        /// <summary>
        /// Cria o Webservice da versão do Pacote de Liberação, com as configurações utilizando como base o e-mail (Homologação ou Produção) que foi enviado para a SEFAZ para a liberação do Pacote de Liberação.
        /// </summary>                                                       
        public static ISefazServico CreateService(PacoteLiberacao pacoteLiberacao, TipoAmbiente ambiente, int uf, string serverPath, bool isGravarLogRequestResponse = false)
        {
            // The numeric state code is turned into text and resolved the same way as a state
            // name, through the string overload.
            return SefazServicoFactory.CreateService(pacoteLiberacao, ambiente, Convert.ToString(uf), serverPath, isGravarLogRequestResponse);
        }

        /// <summary>
        /// Cria o Webservice da versão do Pacote de Liberação, com as configurações utilizando como base o e-mail (Homologação ou Produção) que foi enviado para a SEFAZ para a liberação do Pacote de Liberação.
        /// </summary>                                                       
        public static ISefazServico CreateService(PacoteLiberacao pacoteLiberacao, TipoAmbiente ambiente, string uf, string serverPath, bool isGravarLogRequestResponse = false)
        {
            // Every value not matched here, including undefined casts, builds PL_009o. Adding a
            // new release needs its own case, or it silently gets PL_009o behaviour.
            switch (pacoteLiberacao)
            {
                case PacoteLiberacao.PL_009g:
                    return new SefazServicoPL_009g(ambiente, uf, serverPath, isGravarLogRequestResponse);
                case PacoteLiberacao.PL_009k:
                    return new SefazServicoPL_009k(ambiente, uf, serverPath, isGravarLogRequestResponse);
                default: // PL_009o
                    return new SefazServicoPL_009o(ambiente, uf, serverPath, isGravarLogRequestResponse);
            }
        }

        /// <summary>
        /// PL_009g(6) -> A1 NT2011.020
        /// PL_009k(7) -> A1c
        /// PL_009o(8) -> A2 (21/12/2023)
        /// </summary>                
        public static int GetPacoteLiberacaoAtual()
        {
            // Returns the largest enum value, not the newest by date. With the values listed above
            // (6, 7, 8) the result is 8. Declaring a higher numbered member changes what counts as
            // current.
            var values = CollectionUtils.ToArrayList(Enum.GetValues(typeof(PacoteLiberacao)));
            return Convert.ToInt32(values.Cast<PacoteLiberacao>().Max());
        }
    }
}
