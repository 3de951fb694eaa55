/*
 * Holds one medicine record: its laboratory and active ingredient, description and presentation,
 * single-character type codes, registrations, three dates, eight prices and a barcode. Several
 * property names differ from their columns. RegistroMinisterioSaude is stored as RegistroMS, and
 * DataVigencia, DataAtualizacao and DataInclusao as DtVigencia, DtAtualizacao and DtInclusao. Code
 * that works with raw columns must use the Column names.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Farmacia
{
    /// <summary>
    /// Cadastro de Medicamento
    /// </summary>
    [Table(Name = "TbCad_FarmaciaMedicamento", Description = "Tabela de Cadastro de Medicamento")]
    public class FarmaciaMedicamentoVO : PelnoDexEntity
    {
        /// <summary>
        /// The setter is protected, so the key can only be assigned inside this class or a
        /// subclass.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cFarmaciaMedicamento", Header = "Código", Description = "Código da Farmácia")]
        public Nullable<double> Id { get; protected set; }

        [BelongsTo(Name = "cFarmaciaLaboratorio", ForeignKey = "cFarmaciaLaboratorio", Description = "Código do Laboratório")]
        public FarmaciaLaboratorioVO FarmaciaLaboratorio { get; set; }

        [BelongsTo(Name = "cFarmaciaPrincipioAtivo", ForeignKey = "cFarmaciaPrincipioAtivo", Description = "Código do Princípio Ativo")]
        public FarmaciaPrincipioAtivoVO FarmaciaPrincipioAtivo { get; set; }

        /// <summary>
        /// Descricao and Apresentacao are the only text columns declared not nullable, each limited
        /// to 60 characters. Descricao also feeds DefaultText.
        /// </summary>
        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Medicamento", IsNullable = false, Length = 60)]
        public String Descricao { get; set; }

        [Column(Name = "Apresentacao", Header = "Apresentação", Description = "Apresentação do Medicamento", IsNullable = false, Length = 60)]
        public String Apresentacao { get; set; }

        /// <summary>
        /// TipoPreco, TipoLista and TipoAlteracao are each stored as a string of Length 1. This
        /// class gives no meaning to their values.
        /// </summary>
        [Column(Name="TipoPreco", Header="Tipo do Preço", Description = "Tipo do Preço do Medicamento", Length = 1)]
        public String TipoPreco { get; set; }

        [Column(Name = "TipoLista", Header = "Tipo da Lista", Description = "Tipo da Lista do Medicamento", Length = 1)]
        public String TipoLista { get; set; }

        [Column(Name = "TipoAlteracao", Header = "Tipo da Alteração", Description = "Tipo da Alteração do Medicamento", Length = 1)]
        public String TipoAlteracao { get; set; }

        [Column(Name = "Generico", Header = "Genérico", Description = "Medicamento é Genérico")]
        public Boolean Generico { get; set; }

        /// <summary>
        /// RegistroMS, RegistroAnvisa and Portaria each allow up to 20 characters.
        /// </summary>
        [Column(Name = "RegistroMS", Header = "Registro do Ministério da Saúde", Description = "Registro do Ministério da Saúde do Medicamento", Length = 20)]
        public String RegistroMinisterioSaude { get; set; }

        [Column(Name = "RegistroAnvisa", Header = "Registro da Anvisa", Description = "Registro da Anvisa do Medicamento", Length = 20)]
        public String RegistroAnvisa { get; set; }

        [Column(Name = "Portaria", Header = "Portaria", Description = "Portaria do Mediacamento", Length = 20)]
        public String Portaria { get; set; }

        /// <summary>
        /// The three dates are non-nullable DateTime values and declare no IsOnlyDatePart flag,
        /// unlike the timestamps in the stock entities.
        /// </summary>
        [Column(Name = "DtVigencia", Header = "Data da Vigência", Description = "Data da Vigência do Mediacamento")]
        public DateTime DataVigencia { get; set; }

        [Column(Name = "DtAtualizacao", Header = "Data da Atualização", Description = "Data da Atualização do Mediacamento")]
        public DateTime DataAtualizacao { get; set; }
        
        [Column(Name = "DtInclusao", Header = "Data da Inclusão", Description = "Data da Inclusão do Mediacamento")]
        public DateTime DataInclusao { get; set; }

        /// <summary>
        /// Eight price columns follow: four maximum prices and four factory prices, one for each of
        /// the suffixes 19, 18, 17 and 12. They are double values declared with Scale 2 and
        /// Precision 15, that is two decimals, as in 1234.56.
        /// </summary>
        [Column(Name = "PrecoMaxICMS19", Header = "Preço Máximo do ICMS 19", Description = "Preço Máximo do ICMS 19 do Medicamento", Scale = 2, Precision = 15)]
        public double PrecoMaxIcms19 { get; set; }

        [Column(Name = "PrecoMaxICMS18", Header = "Preço Máximo do ICMS 18", Description = "Preço Máximo do ICMS 18 do Medicamento", Scale = 2, Precision = 15)]
        public double PrecoMaxIcms18 { get; set; }

        [Column(Name = "PrecoMaxICMS17", Header = "Preço Máximo do ICMS 17", Description = "Preço Máximo do ICMS 17 do Medicamento", Scale = 2, Precision = 15)]
        public double PrecoMaxIcms17 { get; set; }

        [Column(Name = "PrecoMaxICMS12", Header = "Preço Máximo do ICMS 12", Description = "Preço Máximo do ICMS 12 do Medicamento", Scale = 2, Precision = 15)]
        public double PrecoMaxIcms12 { get; set; }

        [Column(Name = "PrecoFabricaICMS19", Header = "Preço Máximo de Fábrica do ICMS 19", Description = "Preço Máximo de Fábrica do ICMS 19 do Medicamento", Scale = 2, Precision = 15)]
        public double PrecoFabricaIcms19 { get; set; }

        [Column(Name = "PrecoFabricaICMS18", Header = "Preço Máximo de Fábrica do ICMS 18", Description = "Preço Máximo de Fábrica do ICMS 18 do Medicamento", Scale = 2, Precision = 15)]
        public double PrecoFabricaIcms18 { get; set; }

        [Column(Name = "PrecoFabricaICMS17", Header = "Preço Máximo de Fábrica do ICMS 17", Description = "Preço Máximo de Fábrica do ICMS 17 do Medicamento", Scale = 2, Precision = 15)]
        public double PrecoFabricaIcms17 { get; set; }
        
        [Column(Name = "PrecoFabricaICMS12", Header = "Preço Máximo de Fábrica do ICMS 12", Description = "Preço Máximo de Fábrica do ICMS 12 do Medicamento", Scale = 2, Precision = 15)]
        public double PrecoFabricaIcms12 { get; set; }

        /// <summary>
        /// Stored as text up to 20 characters rather than as a number, so leading zeros in a code
        /// stay intact.
        /// </summary>
        [Column(Name = "Ean", Header = "Código de Barras", Description = "Código de Barras do Medicamento", Length = 20)]
        public String Ean { get; set; }

        public override string DefaultText
        {
            get
            {
                // Returns Descricao without a fallback, so a record with no description yields
                // null rather than the base text.
                return this.Descricao;
            }
        }
    }
}
