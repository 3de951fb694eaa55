/*
 * Maps the VwCad_Cliente view, whose SQL is given by the resource View.VwCad_Cliente.sql, on top
 * of every ClienteVO column. It adds lazy address, phone and e-mail links, non-lazy reference and
 * history links, a blocked flag and a limit value. DefaultTextExpressions is widened to paths
 * across the person, the address and the phone, while DefaultText is inherited unchanged.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Cliente.Views
{
    [Table(Name = "VwCad_Cliente", Description = "Clientes", IsView = true, Resource = "View.VwCad_Cliente.sql")]
    public class ClienteVW : ClienteVO
    {

        [BelongsTo(Name = "cEndereco", ForeignKey = "cEndereco", Description = "Código do Endereço", IsNullable = true, Lazy = true)]
        public PessoaEnderecoVO Endereco { get; set; }

        [BelongsTo(Name = "cFone", ForeignKey = "cFone", Description = "Código do Fone", IsNullable = true, Lazy = true)]
        public PessoaFoneVO Fone { get; set; }

        [BelongsTo(Name = "cEmail", ForeignKey = "cEmail", IsNullable = true, Lazy = true)]
        public PessoaEmailVO Email { get; set; }

        [BelongsTo(Name = "cReferencia", ForeignKey = "cReferencia", IsNullable = true)]
        public PessoaReferenciaVO Referencia { get; set; }
        
        [BelongsTo(Name = "cPessoaHistorico", ForeignKey = "cPessoaHistorico", IsNullable = true)]
        public PessoaHistoricoVO Historico { get; set; }

        [Column(Name = "Bloqueado", Header = "Bloqueado?")]
        public bool IsBloqueado { get; set; }

        [Column(Name = "ValorLimite", Header = "Limite", Description = "Valor do Limite")]
        public decimal ValorLimite { get; set; }
        
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // There are eleven trees, in order: Id; Pessoa NomeRazao, ApelidoFantasia and
                // CpfCnpj; Endereco Descricao, Numero, Complemento and Cep; Municipio.Nome and
                // Municipio.Sigla; then Fone.Fone. Endereco and Fone are nullable links with no
                // null-conditional step, so invoking a tree through a null link throws
                // NullReferenceException.
                var entityInstance = this;
                return (ICollection<Expression<Func<object>>>)ExpressionList.New(
                    () => entityInstance.Id,
                    () => entityInstance.Pessoa.NomeRazao,
                    () => entityInstance.Pessoa.ApelidoFantasia,
                    () => entityInstance.Pessoa.CpfCnpj,
                    () => entityInstance.Endereco.Descricao,
                    () => entityInstance.Endereco.Numero,
                    () => entityInstance.Endereco.Complemento,
                    () => entityInstance.Endereco.Cep,
                    () => entityInstance.Endereco.Municipio.Nome,
                    () => entityInstance.Endereco.Municipio.Sigla,
                    () => entityInstance.Fone.Fone);
            }
        }
    }
}
