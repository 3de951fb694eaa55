/*
 * Records a state of a stock balance as a log row: the company, balance and user, a date, a
 * timestamp and the state reached. Each row gets its own incremental Id, and the company is also
 * marked as a composite key part.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Estoque;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Estoque
{
    [Table(Name = "TbOpr_EstoqueBalancoLog", Description = "Tabela de Log do Balanço de Estoque")]
    public class EstoqueBalancoLogVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cEstoqueBalancoLog", Header = "Código")]
        public Nullable<double> Id { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
        public EmpresaVO Empresa { get; set; }

        [BelongsTo(Name = "cEstoqueBalanco", ForeignKey = "cEstoqueBalanco")]
        public EstoqueBalancoVO EstoqueBalanco { get; set; }

        [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
        public UsuarioVO Usuario { get; set; }

        [Column(Name = "Data", Header = "Data")]
        public DateTime Data { get; set; }

        /// <summary>
        /// IsOnlyDatePart is false here, so the time of day is kept. Data leaves that flag unset.
        /// </summary>
        [Column(Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false)]
        public DateTime DataHora { get; set; }

        [Column(Name = "Estado", Header = "Estado")]
        public EstoqueBalancoEstadoEnum Estado { get; set; }
    }
}
