using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.PostoCombustivel
{
    /// <summary>
    /// Table that stores the initial readings of fuel meters (encerrante)
    /// </summary>
    [Table(Name = "TbOpr_PostoCombustivelEncerranteLeituraInicialBico", Description = "Tabela Bico de Leitura Inicial Encerrante de Combustível")]
    public class PostoCombustivelEncerranteLeituraInicialBicoVO : PelnoDexEntity
    {
        /// <summary>
        /// Gets or sets the associated BICO
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cPostoBombaBico", ForeignKey = "cPostoBombaBico", Description = "")]
        public PostoCombustivelBombaBicoVO Bico { get; set; }
        /// <summary>
        /// Gets or sets the associated cash register opening
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "cRegistradoraAbertura", ForeignKey = "cRegistradoraAbertura", Description = "")]
        public RegistradoraAberturaVO RegistradoraAbertura { get; set; }
        /// <summary>
        /// Opening reading of this nozzle's meter for one register opening. Together, nozzle and
        /// register opening form the key, so each nozzle has at most one initial reading per
        /// opening.
        /// </summary>
        [Column(Name = "Encerrante", Header = "Encerrante", Description = "Encerrante")]
        public decimal Encerrante { get; set; }
    }
}
