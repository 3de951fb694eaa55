/*
 * Maps rows of TbOpr_AbastecimentoLeitura to flat objects in which Bico is a required plain string
 * rather than a relation, unlike the other classes here. The price, volume and Encerrante figures
 * are kept exactly as given, and the class computes nothing among them, such as PrecoTotal from
 * PrecoUnitario and VolumeTotal.
 */
using System;
using System.Data;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Enums;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento
{
    [Table(Name = "TbOpr_AbastecimentoLeitura", Description = "Tabela de Leituras de Abastecimentos")]
    public class AbastecimentoLeituraVO : PdvEntity
    {
        /// <summary>
        /// The setter is protected, so code outside this class and its subclasses cannot assign the
        /// key.
        /// </summary>
        [IncrementalKey, Column(Name = "cLeitura", Header = "Código")]
        public double? Id { get; protected set; }

        [Column(Name = "Bico", Header = "Bico", IsNullable = false)]
        public string Bico { get; set; }

        [Column(Name = "DataHora", Header = "Data", DbType = DbType.DateTime, IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "PrecoUnitario", Header = "Preço Unitário Bomba")]
        public decimal PrecoUnitario { get; set; }

        [Column(Name = "VolumeTotal", Header = "Volume Total")]
        public decimal VolumeTotal { get; set; }

        [Column(Name = "PrecoTotal", Header = "Preço Total")]
        public decimal PrecoTotal { get; set; }

        [Column(Name = "Encerrante", Header = "Encerrante")]
        public decimal Encerrante { get; set; }

        /// <summary>
        /// CartaoID, RegistroID and IsBloqueado are the columns marked IsNullable = true.
        /// IsBloqueado is a bool?, so a missing value stays null instead of turning into false.
        /// </summary>
        [Column(Name = "CartaoID", Header = "Identificação", IsNullable = true)]
        public string CartaoID { get; set; }

        [Column(Name = "RegistroID", Header = "Registro ID Automação", IsNullable = true)]
        public string RegistroID { get; set; }

        [Column(Name = "Estado", Header = "Estado")]
        public AbastecimentoEstadoEnum Estado { get; set; }

        [Column(Name = "IsBloqueado", Header = "Está bloqueado?", IsNullable = true)]
        public bool? IsBloqueado { get; set; }
    }
}
