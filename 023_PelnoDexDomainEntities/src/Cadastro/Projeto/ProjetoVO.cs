using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Domain.Entities.Cadastro.Projeto
{
    [Table(Name = "TbEgn_Projeto", Description = "Tabela de Cadastro de Projetos")]
    public class ProjetoVO : PelnoDexEntity
    {
        /// <summary>
        /// Código do Projeto
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cProjeto", Header = "Código", Description = "Código de Projeto")]
        public double? Id { get; set; }

        /// <summary>
        /// Nome do Projeto
        /// </summary>
        [Column(Name = "Nome", Header = "Nome", Description = "Nome de Projeto", IsNullable = false, Length = 500)]
        public string Nome { get; set; }

        /// <summary>
        /// Responsável por retornar e setar o texto padrão quando tem o Expression List configurado no entity
        /// </summary>
        public override string DefaultText
        {
            // Returns Nome with no fallback to the base text. It is limited to 500 characters and
            // required by the mapping.
            get { return Nome; }
        }

        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // The expressions capture this local, so each lambda reads from this same project
                // instance when it is evaluated.
                var entityInstance = this;
                // The code comes first, then the name, the same order used in UsuarioVO.
                return ExpressionList.New(() => entityInstance.Id, () => entityInstance.Nome);
            }
        }
    }
}
