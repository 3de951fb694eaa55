/*
 * Ties one credit authorisation to an operation, which serves as its key. The authorisation also
 * links the accredited party and the loyalty card, both required. The doctor, the seller and the
 * credit service are optional links.
 */
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.CentralCredito;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;

namespace PelnoDex.Domain.Entities.Operacao.CentralCredito
{
    [Table(Name = "TbOpr_AutorizacaoCredito", Description = "Tabela de Inclusão de Autorizacao de Créditos")]
    public class AutorizacaoCreditoVO : PelnoDexEntity
    {
        // chave da operação
        [CompositeKeyPart]
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", Description = "Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }

        #region Detalhes da Operação
        /// <summary>
        /// Required; each authorisation must name an accredited party.
        /// </summary>
        [BelongsTo(Name = "cCredenciado", ForeignKey = "cCredenciado", Description = "Código do Credênciado", IsNullable = false)]
        public CredenciadoVO Credenciado { get; set; }

        /// <summary>
        /// Optional, unlike Credenciado and CartaoFidelidade.
        /// </summary>
        [BelongsTo(Name = "cMedico", ForeignKey = "cMedico", Description = "Código do Médico", IsNullable = true)]
        public MedicoPessoaFisicaVO Medico { get; set; }

        /// <summary>
        /// Required, and it has no Description, unlike the two links above.
        /// </summary>
        [BelongsTo(Name = "cCartaoFidelidade", ForeignKey = "cCartaoFidelidade", IsNullable = false)]
        public CartaoFidelidadeVO CartaoFidelidade { get; set; }

        [BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", IsNullable = true)]
        public VendedorVO Vendedor { get; set; }

        /// <summary>
        /// Optional, so an authorisation can exist without a specific credit service.
        /// </summary>
        [BelongsTo(Name = "cServicoCentralCredito", ForeignKey = "cServicoCentralCredito", IsNullable = true)]
        public ServicoCentralCreditoVO ServicoCentralCredito { get; set; }
        #endregion
    }
}
