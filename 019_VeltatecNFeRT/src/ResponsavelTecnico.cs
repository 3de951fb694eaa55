/*
 * Holds technical-responsible data for one state and environment: contact fields are the same
 * fixed values on every instance, and the CSRT pair is set only by the four-argument constructor.
 */
using Veltatec.NFe.Model.Enums;

namespace Veltatec.NFe.RT
{
    public class ResponsavelTecnico 
    {
        public Estado Estado { get; }

        public TipoAmbiente Ambiente { get; }

        public string Cnpj { get; } = "00000000000000";

        public string Contato { get; } = "Suporte";

        public string Email { get; } = "suporte@fornecedor.example";

        public string Fone { get; } = "0000000000";

        /// <summary>
        /// Null, like Csrt, when the two-argument constructor is used.
        /// </summary>
        public int? IdCsrt { get; }

        public string Csrt { get; }

        public ResponsavelTecnico(Estado estado, TipoAmbiente ambiente)
        {
            this.Estado = estado;
            this.Ambiente = ambiente;
        }

        public ResponsavelTecnico(Estado estado, TipoAmbiente ambiente, int idCsrt, string cCsrt) :
            this(estado, ambiente)
        {
            this.IdCsrt = idCsrt;
            this.Csrt = cCsrt;
        }

        /// <summary>
        /// Only the state is printed, so entries for the same state in different environments give
        /// the same text.
        /// </summary>
        public override string ToString()
        {
            return Estado.ToString();
        }

    }
}
