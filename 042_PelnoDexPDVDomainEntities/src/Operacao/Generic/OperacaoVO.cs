/*
 * Represents a generic operation record: its description, the user name and timestamp, and
 * optional ids of an originating operation and sale. The display text combines id and description.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using System;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Generic
{
    [Table(Name = "TbOpr_Operacao", Description = "Tabela de Operações")]
    public class OperacaoVO : PdvEntity
    {
        [IncrementalKey, Column(Name = "cOperacao", Header = "Código", Description = "Código da Operação")]
        public double? Id { get; protected set; }
        [Column(Name = "Descricao", Header = "Código", Description = "Descrição da Operação", Length = 200)]
        public string Descricao { get; set; }
        [Column(Name = "Usuario", Header = "Usuário", Description = "Nome do Usuário", Length = 60)]
        public string Usuario { get; set; }
        [Column(Name = "DataHora", Header = "Data/Hora", DbType = System.Data.DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// The origin operation and sale are kept as raw nullable ids, not as linked objects, so
        /// nothing here loads them.
        /// </summary>
        [Column(Name = "cOperacaoOrigem", Header = "Operação Origem", Description = "Operação Origem", IsNullable = true)]
        public double? OperacaoOrigemId { get; set; }
        [Column(Name = "cVendaOrigem", Header = "Venda Origem", Description = "Venda Origem", IsNullable = true)]
        public double? VendaOrigemId { get; set; }

        public override string DefaultText
        {
            // Example: Id 12 with Descricao "Venda" gives "12 - Venda". A null or empty
            // description uses the base text. A null Id concatenates as empty, giving " - Venda".
            get => string.IsNullOrEmpty(Descricao) ? base.DefaultText : Id + " - " + Descricao;
        }
    }
}
