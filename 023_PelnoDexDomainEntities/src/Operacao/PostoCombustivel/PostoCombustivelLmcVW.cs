using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Domain.Contracts;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.PostoCombustivel
{
    /// <summary>
    /// Read-only view over the LMC book built from an embedded SQL resource. It adds stock and
    /// movement columns with scale 10, where the tank table uses scale 3.
    /// </summary>
    [Table(Name = "VwOpr_PostoCombustivelLmc", Description = "View do Livro de Movimentação de Combustível", IsView = true, Resource="View.VwOpr_PostoCombustivelLmc.sql")]
    public class PostoCombustivelLmcVW : PostoCombustivelLmcVO
    {
        /// <summary>
        /// Gets or sets the opening stock
        /// </summary>
        [Column(Name = "EstoqueAbertura", Header = "Estoque Abertura", Precision = 15, Scale = 10, IsNullable = true)]
        public decimal EstoqueAbertura { get; set; }

        /// <summary>
        /// Gets or sets the escritural stock
        /// </summary>
        [Column(Name = "EstoqueEscritural", Header = "Estoque Escritural", Precision = 15, Scale = 10, IsNullable = true)]
        public decimal EstoqueEscritural { get; set; }

        /// <summary>
        /// Gets or sets the closing stock
        /// </summary>
        [Column(Name = "EstoqueFechamento", Header = "Estoque Fechamento", Precision = 15, Scale = 10, IsNullable = true)]
        public decimal EstoqueFechamento { get; set; }

        /// <summary>
        /// Gets or sets the entry amount
        /// </summary>
        [Column(Name = "Entrada", Header = "Entrada", Precision = 15, Scale = 10, IsNullable = true)]
        public decimal Entrada { get; set; }

        /// <summary>
        /// Gets or sets the exit amount
        /// </summary>
        [Column(Name = "Saida", Header = "Saída", Precision = 15, Scale = 10, IsNullable = true)]
        public decimal Saida { get; set; }
        
        /// <summary>
        /// Gets or sets the loss amount
        /// </summary>
        [Column(Name = "Perca", Header = "Perca", Precision = 15, Scale = 10, IsNullable = true)]
        public decimal Perca { get; set; }
        
        /// <summary>
        /// Gets or sets the gain amount
        /// </summary>
        [Column(Name = "Ganho", Header = "Ganho", Precision = 15, Scale = 10, IsNullable = true)]
        public decimal Ganho { get; set; }
        
        /// <summary>
        /// Gets or sets the measurement ruler reading
        /// </summary>
        [Column(Name = "MedicaoRegua", Header = "Medição Regua", Precision = 15, Scale = 10, IsNullable = true)]
        public decimal MedicaoRegua { get; set; }
    }
}
