using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.PostoCombustivel
{
    /// <summary>
    /// Table that stores the nozzles associated with fuel tanks
    /// </summary>
    [Table(Name = "TbOpr_PostoCombustivelLmcBico", Description = "Tabela Bico de Livro de Movimentação de Combustível")]
    public class PostoCombustivelLmcBicoVO : PelnoDexPersistableEntity
    {
        /// <summary>
        /// Gets or sets the associated fuel tank
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cPostoTanque", ForeignKey = "cPostoTanque", Description = "")]
        public PostoCombustivelLmcTanqueVO PostoCombustivelLmcTanque { get; set; }

        /// <summary>
        /// Gets or sets the associated BICO
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cPostoBombaBico", ForeignKey = "cPostoBombaBico", Description = "")]
        public PostoCombustivelBombaBicoVO Bico { get; set; }

        /// <summary>
        /// Gets or sets the opening reading
        /// </summary>
        [Column(Name = "LeituraAbertura", Header = "Leitura Abertura", Description = "Leitura Abertura", Scale = 3)]
        public decimal LeituraAbertura { get; set; }

        /// <summary>
        /// Gets or sets the closing reading
        /// </summary>
        [Column(Name = "LeituraFechamento", Header = "Leitura Fechamento", Description = "Leitura Fechamento", Scale = 3)]
        public decimal LeituraFechamento { get; set; }

        /// <summary>
        /// Gets or sets the sales volume
        /// </summary>
        [Column(Name = "Venda", Header = "Venda", Description = "Venda", Scale = 3)]
        public decimal Venda { get; set; }

        /// <summary>
        /// Gets or sets the calibration volume
        /// </summary>
        [Column(Name = "Afericao", Header = "Aferição", Description = "Aferição", Scale = 3)]
        public decimal Afericao { get; set; }

        /// <summary>
        /// Gets or sets the intervention number
        /// </summary>
        [Column(Name = "NumeroIntervencao", Header = "Número Intervenção", Description = "Número Intervenção", IsNullable = true)]
        public double NumeroIntervencao { get; set; }

        /// <summary>
        /// Gets or sets the intervention reason
        /// </summary>
        [Column(Name = "Motivo", Header = "Motivo", Description = "Motivo", IsNullable = true)]
        public string Motivo { get; set; }

        /// <summary>
        /// Gets or sets the intervener name
        /// </summary>
        [Column(Name = "Interventor", Header = "Interventor", Description = "Interventor", IsNullable = true)]
        public string Interventor { get; set; }

        /// <summary>
        /// Gets or sets the CPF
        /// </summary>
        [Column(Name = "Cpf", Header = "CPF", Length = 14, IsNullable = true)]
        public string Cpf { get; set; }

        /// <summary>
        /// Gets or sets the CNPJ
        /// </summary>
        [Column(Name = "Cnpj", Header = "CNPJ", Length = 14, IsNullable = true)]
        public string Cnpj { get; set; }
    }
}
