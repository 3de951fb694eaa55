/*
 * Maps vehicles to TbCad_Veiculo with an incremental code, descriptive text columns of declared
 * lengths, a fuel type and a year. Optional links point to a municipality and a default delivery
 * person. DefaultText delegates to GetDefaultText, which formats description, make, model, colour
 * and plate into one line. DefaultTextExpressions lists those same five members plus the key.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Enums.Veiculo;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;


namespace PelnoDex.Domain.Entities.Cadastro.Veiculo
{
    [Table(Name = "TbCad_Veiculo", Description = "Tabela de Cadastro de Veículos")]
    public class VeiculoVO : PelnoDexEntity
    {
        #region Propriedades

        #region Identificadores

        /// <summary>
        /// Null until the incremental key is assigned; the setter is public.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cVeiculo", Header = "Código", Description = "Código do Veículo")]
        public double? Id { get; set; }

        #endregion

        #region Colunas

        [Column(Name = "Descricao", Header = "Descricao", IsNullable = true, Length = 200)]
        public string Descricao { get; set; }

        /// <summary>
        /// Renavam, Chassi, Placa, Modelo, Marca and Cor declare an empty-string column default,
        /// yet the C# properties still start as null on a new instance.
        /// </summary>
        [Column(Name = "Renavam", Header = "Renavam", Length = 11, Default = "")]
        public String Renavam { get; set; }

        [Column(Name = "Chassi", Header = "Chassi", Length = 17, Default = "")]
        public String Chassi { get; set; }

        [Column(Name = "Placa", Header = "Placa", Length = 8, Default = "")]
        public String Placa { get; set; }

        /// <summary>
        /// The column may be null, but the property is a non-nullable enum, so a new instance holds
        /// the enum's zero value.
        /// </summary>
        [Column(Name = "CombustivelTipo", Header = "Combustível", IsNullable = true)]
        public CombustivelTipoEnum Combustivel { get; set; }

        [BelongsTo(Name = "cMunicipio", Header = "Município", ForeignKey = "cMunicipio", Description = "Código do Município do Endereço", IsNullable = true, Lazy = true)]
        public MunicipioVO Municipio { get; set; }

        [Column(Name = "Modelo", Header = "Modelo", Length = 200, Default = "")]
        public String Modelo { get; set; }

        [Column(Name = "Marca", Header = "Marca", Length = 100, Default = "")]
        public String Marca { get; set; }

        /// <summary>
        /// A plain int with no declared default; it reads 0 until set.
        /// </summary>
        [Column(Name = "Ano", Header = "Ano")]
        public int Ano { get; set; }

        [Column(Name = "Cor", Header = "Cor", Length = 100, Default = "")]
        public String Cor { get; set; }


        /// <summary>
        /// Optional, eagerly declared link to the delivery person used by default for this vehicle.
        /// </summary>
        [BelongsTo(Name = "cEntregador", ForeignKey = "cEntregador", Description = "Código do entregador", IsNullable = true)]
        public EntregadorVO EntregadorPadrao { get; set; }

        #endregion

        #endregion 

        #region DefaultText

        public override string DefaultText
        {
            get
            {
                return GetDefaultText();
            }
        }

        /// <summary>
        /// Placeholder {4} is Descricao, so the description comes first. For example, Descricao
        /// "Van 1", Marca "X", Modelo "Y", Cor "Branca" and Placa "AAA0000" give "Van 1 - X Y Cor:
        /// Branca - Placa: AAA0000". Null values format as empty text, and the labels stay.
        /// </summary>
        private String GetDefaultText()
        {
            return String.Format("{4} - {0} {1} Cor: {2} - Placa: {3}", Marca,
                                                               Modelo,
                                                               Cor,
                                                               Placa,
                                                               Descricao
                                                              );
        }

        /// <summary>
        /// The order here differs from the format arguments, but it holds the same five members; a
        /// change to the display text should update both.
        /// </summary>
        public override IEnumerable<Expression<System.Func<object>>> DefaultTextExpressions
        {
            get
            {
                VeiculoVO entityInstance = this;
                return ExpressionList.New<object>(
                (() => entityInstance.Id),
                (() => entityInstance.Descricao),
                (() => entityInstance.Marca),
                (() => entityInstance.Modelo),
                (() => entityInstance.Cor),
                (() => entityInstance.Placa)
                );
            }
        }
        #endregion


    }
}
