/*
 * Maps the database view VwFin_ContasReceberVenceHoje, declared with IsView and with its SQL taken
 * from the resource View.VwFin_ContasReceberVenceHoje.sql. Each row carries a customer's name,
 * email, phone, company, total value and due date.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Servico.ContasReceber
{
    [Table(Name = "VwFin_ContasReceberVenceHoje",
        Description = "View de Contas Receber Vence Hoje",
        IsView = true,
        Resource = "View.VwFin_ContasReceberVenceHoje.sql")]
    public class ContasReceberVenceHojeVW : PelnoDexEntity
    {
        /// <summary>
        /// Id is the customer code, column cCliente, not the code of a receivable; it serves as the
        /// entity key for rows of the view.
        /// </summary>
        [Veltatec.Data.Framework.Attributes.IncrementalKey]
        [Column(Name = "cCliente", Header = "Código", Description = "Código Cliente")]
        public double? Id { get; protected set; }

        [Column(Name = "Nome", Header = "Nome", Description = "Nome do Cliente", IsNullable = true)]
        public string Nome { get; set; }

        /// <summary>
        /// Email is required and holds at most 50 characters, while Nome may be null.
        /// </summary>
        [Column(Name = "Email", Header = "Email", Description = "E-mail", IsNullable = false, Length = 50)]
        public string Email { get; set; }
        
        /// <summary>
        /// Phone number, required and limited to 50 characters like Email.
        /// </summary>
        [Column(Name = "Fone", Header = "Email", Description = "E-mail", IsNullable = false, Length = 50)]
        public string Fone { get; set; }

        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa")]
        public EmpresaVO Empresa { get; set; }

        [Column(Name = "ValorTotal", Header = "Valor Total", Description = "Valor Total")]
        public decimal ValorTotal { get; set; }

        /// <summary>
        /// The due date is nullable, so a row can carry a ValorTotal with no date.
        /// </summary>
        [Column(Name = "DataVencimento", Header = "Data de Vencimento", Description = "Data de Vencimento", IsNullable = true)]
        public DateTime? DataVencimento { get; set; }
    }
}
