/*
 * Persistable table entity recording an operation as a cash-register inclusion, keyed only by its
 * required operation reference.
 */
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora
{
    [Table(Name="TbOpr_FinanceiroRegistradoraOperacaoInclusao", Description="Tabela de Operações Inclusao de Registradora")]
	public class RegistradoraOperacaoInclusaoVO:PelnoDexPersistableEntity
	{
        #region Propriedades

        /// <summary>
        /// The operation is the sole key part and cannot be null, so each operation appears at most
        /// once here.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name="cOperacao", ForeignKey="cOperacao", Description="Código da Operação", IsNullable = false)]
        public OperacaoVO Operacao { get; set; }

        #endregion
        #region Construtor

		public RegistradoraOperacaoInclusaoVO():base()
		{
		}

        #endregion
	}
}
