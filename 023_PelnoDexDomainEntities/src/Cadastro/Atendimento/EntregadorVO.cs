using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Enums.Veiculo;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Atendimento
{
    /// <summary>
    /// Delivery driver tied to exactly one physical person, because the person reference is unique
    /// and required.
    /// </summary>
    [Table(Name = "TbCad_Entregador", Description = "Tabela de Cadastro de Entregadores")]
    public class EntregadorVO : PelnoDexEntity
    {
        [IncrementalKey]
        [Column(Name = "cEntregador", Header = "Código", Description = "Código do Entregador")]
        public double? Id { get; set; }

        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa",
                   Description = "Código da Cliente Física", IsNullable = false, IsUnique = true, Lazy = true)]
        public PessoaFisicaVO PessoaFisica { get; set; }


        /// <summary>
        /// Unique but nullable, so many drivers may lack a CNH while two drivers may never share
        /// one.
        /// </summary>
        [Column(Name = "Cnh", Header = "CNH", IsNullable = true,
                          Description = "CNH do Entregador", Length = 11, IsUnique = true)]
        public string Cnh { get; set; }


        /// <summary>
        /// Atributo responsavel por armezenar a Data de Validade da CNH do Entregador
        /// </summary>
        [Column(Name = "ValidadeCnh", Header = "Validade CNH", Description = "Data de Validade do CNH", IsNullable = true)]
        public DateTime? ValidadeCnh { get; set; }

        /// <summary>
        /// Atributo responsavel por armezenar a Categoria do CNH
        /// </summary>
        [Column(Name = "CategoriaCnh", Header = "Categoria CNH", IsNullable = true)]
        public CategoriaCnhEnum? CategoriaCnh { get; set; }


        #region VOBase

        //Sobreescreve o metodo para mostrar o nome do Entregador na Listagem
        public override string DefaultText => GetDefaultText();

        // Função de validação para não mostrar campos nulos
        private string GetDefaultText()
        {

            // PessoaFisica is lazy, so it and its Pessoa may be unloaded here; the base text is
            // used instead of throwing.
            if (PessoaFisica == null || PessoaFisica.Pessoa == null)
                return base.DefaultText;

            // When both names are null the base text is used rather than an empty label.
            if (PessoaFisica.Pessoa.NomeRazao == null && PessoaFisica.Pessoa.ApelidoFantasia == null)
                return base.DefaultText;

            // An empty NomeRazao falls back to the nickname, which may itself be empty.
            return string.IsNullOrEmpty(PessoaFisica.Pessoa.NomeRazao) ? PessoaFisica.Pessoa.ApelidoFantasia : PessoaFisica.Pessoa.NomeRazao;
        }

        //Sobreescreve o metodo para mostrar o nome do Entregador na Listagem
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Captured in a local so the expressions below refer to this instance.
                var entityInstance = this;

                // Only the id and full name are given for searching and display, so the nickname
                // is never used in these expressions.
                return ExpressionList.New(
                    () => entityInstance.Id,
                    () => entityInstance.PessoaFisica.Pessoa.NomeRazao);
            }
        }
        #endregion



    }
}
