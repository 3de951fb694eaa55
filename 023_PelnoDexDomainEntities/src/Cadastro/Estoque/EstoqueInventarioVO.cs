/*
 * Holds the header of a stock inventory for a company: the operation, the user, a date, a
 * timestamp and the inventory state. Inventory lines refer to it through cEstoqueInventario, so
 * each line carries this Id as part of its key.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Estoque;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Estoque
{
    [Table(Name = "TbOpr_EstoqueInventario", Description = "Tabela de Invetário de Estoque")]
    public class EstoqueInventarioVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cEstoqueInventario", Header = "Código")]
        public Nullable<double> Id { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao")]
        public OperacaoVO Operacao { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "Data", Header = "Data")]
        public DateTime Data { get; set; }

        [Column(Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        /// <summary>
        /// Typed with EstoqueInventarioEstadoEnum, a different enum from the one used by the
        /// balance header and its log.
        /// </summary>
        [Column(Name = "Estado", Header = "Estado")]
        public EstoqueInventarioEstadoEnum Estado { get; set; }
    }
}
