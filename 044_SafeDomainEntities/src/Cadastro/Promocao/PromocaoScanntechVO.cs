using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Cadastro.Promocao
{
    /// <summary>
    /// Entidade de Promoção Scanntech
    /// </summary>
    [Table(Name = "PromocaoScanntech", Description = "Promoções ScannTech")]
    public class PromocaoScanntechVO : SafeEntity
    {
        /// <summary>
        /// Código da Promoção
        /// </summary>
        [CompositeKeyPart, Column(Name = "Codigo")]
        public double Id { get; set; }
        /// <summary>
        /// Título da promoção
        /// </summary>
        [Column(Name = "Titulo", Header = "Título", IsNullable = false, Length = 100)]
        public string Titulo { get; set; }
        /// <summary>
        /// Descrição da promoção
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 100)]
        public string Descricao { get; set; }
        /// <summary>
        /// Tipo 
        /// (0 - Pague X Leve Y (Desconto % atribuído ao preço de varejo),  
        ///  1 - Pague X Leve Y (Produto grátis do estoque),  
        ///  2 - Leve Pague Y (Desconto %),  
        ///  3 - Leve Pague Y (Assume o preço de Promoção),  
        ///  4 - Leve Pague Y (Com limite por venda),  
        ///  5 - Pague Leve (Todo item dessa ref vai para o kit, não fica avuls),  
        ///  6 - Leve 2 (percentual) Pague o 3 (percentual),  
        ///  7 - Pague Y (Assume o preço de Promoção),  
        ///  8 - Quantidade Minima (Preço Especial ouando atinge quantidade mínima))
        /// </summary>
        [Column(Name = "Tipo", Header = "Tipo", IsNullable = false)]
        public int Tipo { get; set; }
        /// <summary>
        /// Autor
        /// </summary>
        [Column(Name = "Autor", Header = "Autor", IsNullable = false, Length = 60)]
        public string Autor { get; set; }        
        /// <summary>
        /// Data Inicio da promoção
        /// </summary>
        [Index, Column(Name = "DataInicial", Header = "Data Inicial")]
        public DateTime DataInicial { get; set; }
        /// <summary>
        /// Data final da promoção
        /// </summary>
        [Index, Column(Name = "DataFinal", Header = "Data Final")]
        public DateTime DataFinal { get; set; }
        /// <summary>
        /// Preço Scanntech
        /// </summary>
        [Column(Name = "Preco", Header = "Preço")]
        public decimal Preco { get; set; }
        /// <summary>
        /// Desconto Percentual
        /// </summary>
        [Column(Name = "Desconto", Header = "Desconto")]
        public decimal Desconto { get; set; }
        /// <summary>
        /// Preco Paga
        /// </summary>
        [Column(Name = "Paga", Header = "Paga")]
        public decimal Paga { get; set; }
        /// <summary>
        /// Limite por Venda
        /// </summary>
        [Column(Name = "LimitePorVenda", Header = "Limite por Venda")]
        public long LimitePorVenda { get; set; }
        /// <summary>
        /// Se a Promoção esta inativa.
        /// </summary>
        [Column(Name = "Inativo", Header = "É inativo?")]
        public bool Inativo { get; set; }
        /// <summary>
        /// Falls back to the base text only when Titulo is null. Titulo is mapped as not nullable,
        /// so that case should only happen before the entity is filled. Tipo selects which of
        /// Preco, Desconto, Paga and LimitePorVenda the promotion actually uses. DataInicial and
        /// DataFinal are indexed because lookups filter on the validity period. A promotion with
        /// Inativo set stays in the table but is meant to be treated as disabled.
        /// </summary>
        public override string DefaultText => this.Titulo ?? base.DefaultText;
    }
}
