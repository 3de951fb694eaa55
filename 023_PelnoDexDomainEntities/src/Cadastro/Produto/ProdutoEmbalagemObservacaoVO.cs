/*
 * Joins one product packaging to one product observation, with both references flagged as
 * composite key parts, and shows the observation's Descricao as its display text, both as a value
 * and as an expression path.
 */
using Veltatec.Data.Framework;
using PelnoDex.Domain.Contracts;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Data.Framework.Attributes;
using Newtonsoft.Json;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Cadastro.Produto
{
    [Table(Name="TbCad_ProdutoEmbalagemObservacao", Description = "Tabela de Adicionais de Embalagens de Produto")]
    public class ProdutoEmbalagemObservacaoVO : PelnoDexEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
        public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cProdutoObservacao", ForeignKey = "cProdutoObservacao")]
        public ProdutoObservacaoVO ProdutoObservacao { get; set; }

        public override string DefaultText
        {
            get
            {
                // With ProdutoObservacao unset this throws NullReferenceException, since no null
                // check guards the access.
                return ProdutoObservacao.Descricao;
            }
        }

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // A blank instance only supplies a typed property path for the lambda; the
                // expression is returned without being run, so its null references are never read
                // here.
                var entity = new ProdutoEmbalagemObservacaoVO();

                return ExpressionList.New<object>(() => entity.ProdutoObservacao.Descricao);
            }
        }
    }
}
