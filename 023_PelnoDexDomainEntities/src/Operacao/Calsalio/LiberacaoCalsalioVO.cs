/*
 * Stores a release issued for a contract addition in TbEgn_LiberacaoCalsalio. It records the
 * issuing user, a login and password text, the client and a validity window. The client link is
 * nullable, but the CPF/CNPJ column is mapped separately, so a release can name its client by
 * document number alone.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Cliente;

namespace PelnoDex.Domain.Entities.Operacao.Calsalio
{
    [Table(Name = "TbEgn_LiberacaoCalsalio", Description = "Tabela de Liberação Calsalio")]
    public class LiberacaoCalsalioVO : PelnoDexEntity
    {


        [IncrementalKey]
        [Column(Name = "cLiberacaoCalsalio", Header = "Código", Description = "Código da Operação")]
        public double? Id { get; protected set; }


        [BelongsTo(Name = "cContratoAdicaoCalsalio", ForeignKey = "cContratoAdicaoCalsalio")]
        public ContratoAdicaoCalsalioVO ContratoAdicao { get; set; }


        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", Description = "Código da Usuario")]
        public UsuarioVO Usuario { get; set; }

        /// <summary>
        /// The login is kept as text beside the required user link.
        /// </summary>
        [Column(Name = "UsuarioLogin", Header = "Usuario Login", Description = "Usuario Login")]
        public string UsuarioLogin { get; set; }

        [Column(Name = "Senha", Header = "Senha", Description = "Senha")]
        public string Senha { get; set; }



        /// <summary>
        /// Unlike the view used by ContratoCalsalioVO, this link targets ClienteVO and may be
        /// empty.
        /// </summary>
        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", IsNullable = true)]
        public ClienteVO Cliente { get; set; }


        /// <summary>
        /// Length 14 fits a CNPJ's 14 digits without punctuation, and a CPF's 11 digits also fit.
        /// </summary>
        [Column(Name = "CpfCnpj", Header = "CPF/CNPJ", Length = 14)]
        public string CpfCnpj { get; set; }



        [Column(Name = "Data", Header = "Data", IsOnlyDatePart = false)]
        public System.DateTime Data { get; set; }

        /// <summary>
        /// DataInicial and DataFinal keep the time of day, so the window bounds are exact instants
        /// rather than whole days.
        /// </summary>
        [Column(Name = "DataInicial", Header = "Data Inicial", IsOnlyDatePart = false)]
        public System.DateTime DataInicial { get; set; }

        [Column(Name = "DataFinal", Header = "Data Final", IsOnlyDatePart = false)]
        public System.DateTime DataFinal { get; set; }
    }
}
