/*
 * Puts the shared constructor logic in an abstract base, with thin subclasses that each pass their
 * own fixed PacoteLiberacao. Each subclass has two constructors, one taking an Estado and one
 * taking a uf string. The string form converts through SefazServico.GetEstadoPorNome and then
 * chains to the Estado form, which passes everything to the base. The base rejects zero for
 * ambiente and estado and stores all five values in inherited properties.
 */
using Veltatec.NFe.Model.Enums;
using System;

namespace Veltatec.NFe.Client.Servicos
{
    /// <summary>
    /// Pacotes de Liberação PL_009 (PL_009g, PL_009k e PL_009o)
    /// </summary>
    public abstract class SefazServicoPL_009 : SefazServico
    {
        protected SefazServicoPL_009(PacoteLiberacao pacoteLiberacao, TipoAmbiente ambiente, Estado estado, string serverPath, bool isGravarLogRequestResponse)
        {
            // Zero is the enum default, so this catches an unset TipoAmbiente, such as an int 0
            // cast by SefazServicoFactory.
            if (ambiente == 0)
                throw new ArgumentNullException("ambiente");
            // A zero Estado is rejected here, whether it was passed directly or came from
            // GetEstadoPorNome for a uf string.
            if (estado == 0)
                throw new ArgumentNullException("estado");
            PacoteLiberacao = pacoteLiberacao;
            Ambiente = ambiente;
            Estado = estado;
            // serverPath is stored without any check, so null or empty is accepted.
            ServerPath = serverPath;
            IsGravarLogRequestResponse = isGravarLogRequestResponse;
        }
    }

    public class SefazServicoPL_009g : SefazServicoPL_009
    {
        public SefazServicoPL_009g(TipoAmbiente ambiente, Estado estado, string serverPath, bool isGravarLogRequestResponse)
            : base(PacoteLiberacao.PL_009g, ambiente, estado, serverPath, isGravarLogRequestResponse) { }

        /// <summary>
        /// The uf conversion runs before any base check, so a failure inside GetEstadoPorNome
        /// surfaces before the ambiente test.
        /// </summary>
        public SefazServicoPL_009g(TipoAmbiente ambiente, string uf, string serverPath, bool isGravarLogRequestResponse)
            : this(ambiente, SefazServico.GetEstadoPorNome(uf), serverPath, isGravarLogRequestResponse) { }
    }

    public class SefazServicoPL_009k : SefazServicoPL_009
    {
        public SefazServicoPL_009k(TipoAmbiente ambiente, Estado estado, string serverPath, bool isGravarLogRequestResponse)
            : base(PacoteLiberacao.PL_009k, ambiente, estado, serverPath, isGravarLogRequestResponse) { }

        public SefazServicoPL_009k(TipoAmbiente ambiente, string uf, string serverPath, bool isGravarLogRequestResponse)
            : this(ambiente, SefazServico.GetEstadoPorNome(uf), serverPath, isGravarLogRequestResponse) { }
    }

    public class SefazServicoPL_009o : SefazServicoPL_009
    {
        public SefazServicoPL_009o(TipoAmbiente ambiente, Estado estado, string serverPath, bool isGravarLogRequestResponse)
            : base(PacoteLiberacao.PL_009o, ambiente, estado, serverPath, isGravarLogRequestResponse) { }

        public SefazServicoPL_009o(TipoAmbiente ambiente, string uf, string serverPath, bool isGravarLogRequestResponse)
            : this(ambiente, SefazServico.GetEstadoPorNome(uf), serverPath, isGravarLogRequestResponse) { }
    }    
}
