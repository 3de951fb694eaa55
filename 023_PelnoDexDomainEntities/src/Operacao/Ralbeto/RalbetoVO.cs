/*
 * Records one Ralbeto message per row of TbOpr_Ralbeto: the owning company, the sender, the
 * recipients, the text, who sent it and when, and how the send turned out. The send outcome is
 * spread over several columns: Estado, IsEnviado, IsErroEnvio with its Erro text, and DataEnviado,
 * which is nullable. Funcao and PrimaryKey together point back to whatever started the message.
 */
using System;
using System.Transactions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Servico.Ralbeto;
using Newtonsoft.Json;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.Ralbeto
{
    [Table(Name = "TbOpr_Ralbeto", Description = "Ralbeto Enviado")]
    public class RalbetoVO : PelnoDexEntity
    {
        [Veltatec.Data.Framework.Attributes.IncrementalKey]
        [Column(Name = "cRalbetoEnviado", Header = "Ralbeto Enviado", Description = "Ralbeto Enviado")]
        public double? Id { get; protected set; }

        /// <summary>
        /// The company link is required (IsNullable false) and is stored in column cEmpresa.
        /// </summary>
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
        public EmpresaVO Empresa { get; set; }

        [ColumnAttribute(Name = "RalbetoFrom", Header = "Ralbeto De", Description = "Remetente Ralbeto", Length = 20, IsNullable = true)]
        public string RalbetoFrom { get; set; }

        /// <summary>
        /// All recipients share one 500-character column, so the whole list must fit that limit;
        /// the code does not fix a separator.
        /// </summary>
        [ColumnAttribute(Name = "RalbetoTo", Header = "Ralbeto Para", Description = "Destinatários Ralbeto", Length = 500)]
        public string RalbetoTo { get; set; }

        [ColumnAttribute(Name = "Mensagem", Header = "Ralbeto Mensagem", Description = "Mensagem do Ralbeto", Length = 1000)]
        public string Mensagem { get; set; }

        /// <summary>
        /// This link is nullable, so a message row can exist without a sending user.
        /// </summary>
        [BelongsTo(Name = "cUsuarioEnvio", ForeignKey = "cUsuario", Description = "Código da Usuario que enviou", IsNullable = true)]
        public UsuarioVO UsuarioEnvio { get; set; }

        /// <summary>
        /// The property name and the column name differ: DataInclusao is stored in column
        /// DataEnvio. It is required, while DataEnviado below is nullable.
        /// </summary>
        [ColumnAttribute(Name = "DataEnvio", Header = "Data Envio", Description = "Data Envio", IsOnlyDatePart = false)]
        public DateTime DataInclusao { get; set; }

        [ColumnAttribute(Name = "DataEnviado", Header = "Data Enviado", Description = "Data Envio", IsOnlyDatePart = false, IsNullable = true)]
        public DateTime? DataEnviado { get; set; }

        [ColumnAttribute(Name = "Estado", Header = "Estado", Description = "Estado do Ralbeto", IsNullable = true)]
        public RalbetoEstadoEnum Estado { get; set; }

        [ColumnAttribute(Name = "IsEnviado", Header = "Mensagem Enviada?", Description = "Mensagem Enviada?", Default = false)]
        public bool IsEnviado { get; set; }

        [ColumnAttribute(Name = "IsAutomatico", Header = "Mensagem Automática?", Description = "Mensagem Automática?", Default = false)]
        public bool IsAutomatico { get; set; }

        [ColumnAttribute(Name = "IsErroEnvio", Header = "Erro no Envio?", Description = "Erro no Envio?", Default = false)]
        public bool IsErroEnvio { get; set; }

        /// <summary>
        /// This is a free-text note of up to 500 characters, shown with the header Observação and
        /// paired with IsErroEnvio.
        /// </summary>
        [ColumnAttribute(Name = "Erro", Header = "Observação", Description = "Observação", IsNullable = true, Length = 500)]
        public string Erro { get; set; }

        [ColumnAttribute(Name = "Funcao", Header = "Função Origem", Description = "Função que originou e-mail", IsNullable = true)]
        public int Funcao { get; set; }

        /// <summary>
        /// The originating record's key is kept as free text, next to the Funcao number of the
        /// function that created the message.
        /// </summary>
        [ColumnAttribute(Name = "PrimaryKey", Header = "PrimaryKey", Description = "PrimaryKey", IsNullable = true)]
        public string PrimaryKey { get; set; }
    }
}
