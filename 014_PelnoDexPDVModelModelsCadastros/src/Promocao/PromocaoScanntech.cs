/*
 * Holds one promotion header per company, with title, author, validity dates, price, discount,
 * paid amount and per-sale limit. ToString returns Descricao, or the base text when it is null.
 */
using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;
using System;

namespace PelnoDex.PDV.Model.Models.Cadastros.Promocao
{
    public class PromocaoScanntech : Entity
    {
        [Column("cEmpresa")]
        public int EmpresaId { get; set; }
        /// <summary>
        /// The key is tagged cPromocao, the same tag that Promocao uses for its Id. The separate
        /// nullable PromocaoId below carries no tag.
        /// </summary>
        [Column("cPromocao")]
        public double Id { get; set; }
        public double? PromocaoId { get; set; }
        public string Titulo { get; set; }
        public string Descricao { get; set; }
        public int Tipo { get; set; }
        public string Autor { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public decimal Preco { get; set; }
        public decimal Desconto { get; set; }
        public decimal Paga { get; set; }
        public long LimitePorVenda { get; set; }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current object.
        /// </returns>
        public override string ToString() => this.Descricao ?? base.ToString();
    }
}
