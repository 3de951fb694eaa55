/*
 * Holds the header of a stock balance for a company: the operation it belongs to, the user, its
 * date and timestamp, its state and an optional note. Balance lines and log rows point back to it
 * through cEstoqueBalanco, so this Id links them together.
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
    [Table(Name = "TbOpr_EstoqueBalanco", Description = "Tabela de Balanço de Estoque")]
    public class EstoqueBalancoVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cEstoqueBalanco", Header = "Código")]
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

        [Column(Name = "Estado", Header = "Estado")]
        public EstoqueBalancoEstadoEnum Estado { get; set; }

        /// <summary>
        /// This is the only column of the header declared nullable, and it is limited to 1000
        /// characters.
        /// </summary>
        [Column(Name = "Observacao", Header = "Observacao", Description="Observacao do Balanço", IsNullable = true, Length=1000)]
        public String Observacao { get; set; }
    }
}
