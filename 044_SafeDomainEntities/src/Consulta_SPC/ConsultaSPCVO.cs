using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using System;
using System.ComponentModel;

namespace Safe.Domain.Entities.Consulta_SPC
{
    /// <summary>
    /// Classe que representa um registro de consulta do SPC
    /// </summary>
    [Table(Name = "ConsultaSPC", Description = "Tabela de Consultas do SPC")]
    public class ConsultaSPCVO : SafeEntity
    {

        #region Atributos da Classe

        /// <summary>
        /// Id da Tabela
        /// </summary>
        [IncrementalKey, Column(Name = "Cod", Description = "Codigo da Tabela de Consulta do SPC")]
        public Double? Id { get; set; }

        /// <summary>
        /// Código do Usuario
        /// </summary>
        [Column(Name = "Usuario", Description = "Codigo do Usuario")]
        public string usuario { get; set; }

        /// <summary>
        /// Código do Associado
        /// </summary>
        [Column(Name = "CodigoAssociado", Length=10, Description = "Código do Associado do SPC")]
        public string CodigoAssociado { get; set; }

        /// <summary>
        /// Senha do Associado
        /// </summary>
        [Column(Name = "SenhaAssociado", Length = 10, Description = "Senha do Associado do SPC")]
        public string SenhaAssociado { get; set; }

        /// <summary>
        /// Provedor
        /// </summary>
        [Column(Name = "Provedor",Length = 20, Description = "Provedor do Associado do SPC")]
        public string Provedor { get; set; }

        /// <summary>
        /// Data da consulta
        /// </summary>
        [Column(Name = "Data", Description = "Data da consulta do SPC")]
        public DateTime Data { get; set; }

        /// <summary>
        /// Codigo da Empresa
        /// </summary>
        [Column(Name = "Empresa", Description = "Codigo da Empresa ")]
        public Double? Empresa { get; set; }

        /// <summary>
        /// Codigo do Cliente
        /// </summary>
        [Column(Name = "Cliente", Description = "Codigo do Cliente ")]
        public Double? Cliente { get; set; }

        /// <summary>
        /// Cpf ou Cnpj
        /// </summary>
        [Column(Name = "CPF_CNPJ", Description = "Codigo do CpfCnpj")]
        public string CpfCnpj { get; set; }

        /// <summary>
        /// Dados da Consulta
        /// </summary>
        [Column(Name = "DadosConsulta", Description = "Dado da Consulta")]
        public string DadosConsulta { get; set; }

        /// <summary>
        /// Retorno da Consulta
        /// </summary>
        [Column(Name = "RetornoConsulta", Description = "Retorno da Consulta")]
        public string RetornoConsulta { get; set; }

        /// <summary>
        /// Consulta concluida?
        /// </summary>
        [Column(Name = "Concluida", Description = "Concluida?")]
        public bool Concluida { get; set; }

        /// <summary>
        /// Data da Alteração da Consuta
        /// </summary>
        [Column(Name = "Alt_Data", Description = "Data da alteração da consulta")]
        public DateTime DataAlteracao { get; set; }

        /// <summary>
        /// Protocolo da Consulta
        /// </summary>
        [Column(Name = "ProtocoloConsulta", Description = "Protocolo da consulta do spc")]
        public string ProtocoloConsulta { get; set; }

        /// <summary>
        /// Retono da Consulta no Formato XMl
        /// </summary>
        [Column(Name="RetornoConsultaXML", Description = "Retorno da Consulta no formato xml")]
        public string RetornoConsultaXML { get; set; }

        /// <summary>
        /// Negativado SPC 
        /// </summary>
        [Column(Name = "NegativadoSPC", Description = "Se é negativado no spc")]
        public bool NegativadoSPC { get; set; }

        /// <summary>
        /// Negativado Serasa
        /// </summary>
        [Column(Name = "NegativadoSerasa", Description = "Se é negativado no serasa")]
        public bool NegativadoSerasa { get; set; }


        #endregion

    }
}
