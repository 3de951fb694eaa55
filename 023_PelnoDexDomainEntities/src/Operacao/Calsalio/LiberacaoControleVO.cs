/*
 * Stores a release controlled at company level in TbEgn_LiberacaoControle. It holds a password
 * text, a record timestamp and an initial and final date, with an optional user and login. Unlike
 * LiberacaoCalsalioVO, it links to no contract addition or client.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;

namespace PelnoDex.Domain.Entities.Operacao.Calsalio
{
    [Table(Name = "TbEgn_LiberacaoControle", Description = "Tabela de Liberação Controle")]
    public class LiberacaoControleVO : PelnoDexEntity
    {


        [IncrementalKey]
        [Column(Name = "cLiberacaoControle", Header = "Código")]
        public double? Id { get; protected set; }



        /// <summary>
        /// Default = 1 gives new rows company key 1 when no company is set.
        /// </summary>
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Default = 1)]
        public EmpresaVO Empresa { get; set; }



        [Column(Name = "Senha", Header = "Senha", Description = "Senha")]
        public string Senha { get; set; }



        [Column(Name = "Data", Header = "Data", IsOnlyDatePart = false)]
        public System.DateTime Data { get; set; }

        /// <summary>
        /// Both window bounds keep the time of day, as in LiberacaoCalsalioVO.
        /// </summary>
        [Column(Name = "DataInicial", Header = "Data Inicial", IsOnlyDatePart = false)]
        public System.DateTime DataInicial { get; set; }

        [Column(Name = "DataFinal", Header = "Data Final", IsOnlyDatePart = false)]
        public System.DateTime DataFinal { get; set; }



        /// <summary>
        /// Both the user link and the login may be empty, so a row can exist with no user attached.
        /// </summary>
        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "UsuarioLogin", Header = "Usuario Login", IsNullable = true)]
        public string UsuarioLogin { get; set; }
    }
}
