/*
 * Flattened address for a person lookup, carrying the address text plus the Id and display text of
 * each related record.
 */
using System;

namespace PelnoDex.Business.Services.Pessoa.Results
{
    public class PessoaEnderecoResult
    {
        #region Properties

        public String Logradouro { get; set; }

        public String Numero { get; set; }

        public String Complemento { get; set; }

        public String Cep { get; set; }

        /// <summary>
        /// Related-record Ids are nullable doubles, so a missing neighbourhood, municipality,
        /// country or address type is carried as null rather than as a default number.
        /// </summary>
        public Double? BairroId { get; set; }

        public String BairroNome { get; set; }

        public Double? MunicipioId { get; set; }

        public String MunicipioNome { get; set; }

        public String UfSigla { get; set; }

        public String Distrito { get; set; }

        public Double? PaisId { get; set; }

        public String PaisNome { get; set; }

        public Double? EnderecoTipoId { get; set; }

        public String EnderecoTipoDescricao { get; set; }

        /// <summary>
        /// Copied directly from the address row's Padrao flag, with no null handling.
        /// </summary>
        public Boolean Padrao { get; set; }

        #endregion
    }
}
