/*
 * Holds one withdrawal line: a quantity of a product packaging for a person, under a company. The
 * line can point to a VendaVO, to a RetirarOperacaoVO header, both, or neither, since both links
 * are nullable. IsCredito and Estado describe the line separately from the header.
 */
using Veltatec.Data.Framework.Attributes;
using Newtonsoft.Json;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.RetirarItem;

namespace PelnoDex.Domain.Entities.Operacao.RetirarItem
{
	[Table(Name = "TbOpr_RetirarOperacaoItem", Description = "Tabela de retirada de Itens")]
	public class RetirarOperacaoItemVO : PelnoDexEntity
	{
		/// <summary>
		/// The setter is protected, so outside code cannot assign the generated key.
		/// </summary>
		[IncrementalKey]
		[Column(Name = "cRetirarOperacaoItem", Description = "Código da Retirada de Item", Header = "Código")]
		public virtual double? Id { get; protected set; }

		/// <summary>
		/// Company is required and is also marked as a key part next to the incremental Id.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Description = "Código da Empresa", IsNullable = false)]
		public virtual EmpresaVO Empresa { get; set; }

		[BelongsTo(Name = "cVenda", ForeignKey = "cVenda", Description = "Código de Venda", IsNullable = true)]
		public virtual VendaVO Venda { get; set; }

		[BelongsTo(Name = "cRetirarOperacao", ForeignKey = "cRetirarOperacao", Description = "Código da Operação Retirada", IsNullable = true)]
		public virtual RetirarOperacaoVO RetirarOperacao { get; set; }

		[BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Cliente Física")]
		public virtual PessoaVO Pessoa { get; set; }

		[BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem", Description = "Código da Embalagem do Produto")]
		public virtual ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

		/// <summary>
		/// Four decimals, consistent with the control views' quantities.
		/// </summary>
		[Column(Name = "Quantidade", Header = "Quantidade", Scale = 4)]
		public virtual decimal Quantidade { get; set; }

		/// <summary>
		/// Uses RetirarItemOperacaoEnum, which is a different enum from the header's
		/// RetiradaOperacaoEnum.
		/// </summary>
		[Column(Name = "Estado", Header = "Estado", IsNullable = true)]
		public virtual RetirarItemOperacaoEnum Estado { get; set; }

		/// <summary>
		/// Free text up to 1000 characters.
		/// </summary>
		[Column(Name = "Observacao", Header = "Observação", Description = "Observação", IsNullable = true, Length = 1000)]
		public virtual string Observacao { get; set; }

		/// <summary>
		/// Defaults to false when no value is given.
		/// </summary>
		[Column(Name = "IsCredito", Header = "Crédito?", Default = false)]
		public virtual bool IsCredito { get; set; }
	}
}
