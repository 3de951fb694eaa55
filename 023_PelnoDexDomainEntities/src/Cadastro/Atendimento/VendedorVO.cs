/*
 * Maps a seller (vendedor) to TbCad_Vendedor. It holds a required, unique natural person, the
 * company, an optional client region and route, and commission percentages for products and for
 * services. It also holds a set of flags and settings whose names tie them to mobile and
 * fuel-station selling. The display text is the person's name, found by walking
 * PessoaFisica.Pessoa and falling back to the base text when that chain or both names are missing.
 * DefaultTextExpressions names the key and NomeRazao as the members behind that text.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace PelnoDex.Domain.Entities.Cadastro.Atendimento
{
	[Table(Name = "TbCad_Vendedor", Description = "Tabela de Cadastro de Vendedores")]
	public class VendedorVO : PelnoDexEntity
	{
		[IncrementalKey]
		[Column(Name = "cVendedor", Header = "Código", Description = "Código do Vendedor")]
		public double? Id { get; set; }

		[BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa", Default = 1)]
		public EmpresaVO Empresa { get; set; }

		/// <summary>
		/// IsUnique lets one person back at most one seller row. PessoaFisica, Regiao and Rota are
		/// declared Lazy.
		/// </summary>
		[BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa",
					Description = "Código da Cliente Física", IsNullable = false, IsUnique = true, Lazy = true)]
		public PessoaFisicaVO PessoaFisica { get; set; }

		[BelongsTo(Name = "cClienteRegiao", ForeignKey = "cClienteRegiao",
					Description = "Código da Região do Cliente", IsNullable = true, Lazy = true)]
		public ClienteRegiaoVO Regiao { get; set; }

		[BelongsTo(Name = "cClienteRota", ForeignKey = "cClienteRota",
					Description = "Código da Rota do Cliente", IsNullable = true, Lazy = true)]
		public ClienteRotaVO Rota { get; set; }

		/// <summary>
		/// Senha defaults to an empty string rather than null, as do the other string settings
		/// below.
		/// </summary>
		[Column(Name = "Senha", Header = "Senha", Default = "")]
		public string Senha { get; set; }

		[Column(Name = "IsFrentistaPostoCombustivel", Header = "Frenstista?", Default = false)]
		public bool IsFrentistaPostoCombustivel { get; set; }

        /// <summary>
        /// Length = 30 caps the size of this identifier column.
        /// </summary>
        [Column(Name = "IdentificacaoPostoCombustivel", Header = "IdentFid", Length = 30, Default = "" )]
        public string IdentificacaoPostoCombustivel { get; set; }

		/// <summary>
		/// Both commission percentages default to 0: ComissaoPorcentagem for sales, and
		/// ComissaoPorcentagemServico for services.
		/// </summary>
		[Column(Name = "ComissaoPorcentagem", Header = "Porcentagem Comissão", Default = 0)]
		public decimal ComissaoPorcentagem { get; set; }

		[Column(Name = "ComissaoPorcentagemServico", Header = "Porcentagem Comissão de Serviço", Default = 0)]
		public decimal ComissaoPorcentagemServico { get; set; }

		[Column(Name = "IsBloqueado", Header = "Bloqueado?", Default = false)]
		public bool IsBloqueado { get; set; }

		[Column(Name = "ModeloImpressora", Header = "Modelo da Impressora", Default = "")]
		public string ModeloImpressora { get; set; }

		[Column(Name = "SerieNFE", Header = "Série da NFE", Default = "")]
		public string SerieNFE { get; set; }

        [Column(Name = "EmeiMobile", Header = "Identificação Emei Dispositivo", Default = "")]
        public string EmeiMobile { get; set; }

        [Column(Name = "IsVendaClientesNovosMobile", Header = "Venda Clientes Novos?", Default = false)]
        public bool IsVendaClientesNovosMobile { get; set; }

        [Column(Name = "IsReceberTodosClientesMobile", Header = "Receber Todos Clientes?", Default = false)]
        public bool IsReceberTodosClientesMobile { get; set; }

        [Column(Name = "IsMaiusculoCadastroClienteMobile", Header = "Maiúsculo no Cadastro de Clientes?", Default = false)]
        public bool IsMaiusculoCadastroClienteMobile { get; set; }
        
        [Column(Name = "IsMostrarPrecoCompraMobile", Header = "Mostrar Preço de Compra?", Default = false)]
        public bool IsMostrarPrecoCompraMobile { get; set; }

        [Column(Name = "IsAlterarPrecoVendaMobile", Header = "ALterar Preço na Venda?", Default = false)]
        public bool IsAlterarPrecoVendaMobile { get; set; }
        
        [Column(Name = "IsMostrarUltimosValoresProduto", Header = "Mostrar Últimos Valores do Produto?", Default = false)]
        public bool IsMostrarUltimosValoresProduto { get; set; }
        
        /// <summary>
        /// This is the only flag in this class that defaults to true; every other flag defaults to
        /// false.
        /// </summary>
        [Column(Name = "IsAlterarPrecoNegociado", Header = "Alterar Preço Negociado?", Default = true)]
        public bool IsAlterarPrecoNegociado { get; set; }

        /// <summary>
        /// Optional supervisor user, stored in cUsuarioSupervisor and pointing at the cUsuario key.
        /// </summary>
        [BelongsTo(Name = "cUsuarioSupervisor", ForeignKey = "cUsuario", IsNullable = true)]
        public UsuarioVO UsuarioSupervisor { get; set; }

        /// <summary>
        /// The raw cUsuario column is kept as a bare double flagged IsDeprecated. [Obsolete] makes
        /// the compiler warn at each use in code.
        /// </summary>
        [Obsolete]
        [Column(Name = "cUsuario", IsDeprecated = true)]
        public double? UsuarioDeprecated { get; set; }

        #region VOBase

        //Sobreescreve o metodo para mostrar o nome do Vendedor na Listagem
        public override string DefaultText => GetDefaultText();

        // Função de validação para não mostrar campos nulos
        private string GetDefaultText()
        {

            // A missing person or a missing Pessoa returns the base text, so the name lookup below
            // never dereferences null.
            if (PessoaFisica == null || PessoaFisica.Pessoa == null)
                return base.DefaultText;

            // The base text is returned only when both names are null. If either name is set, the
            // choice below runs.
            if (PessoaFisica.Pessoa.NomeRazao == null && PessoaFisica.Pessoa.ApelidoFantasia == null)
                return base.DefaultText;

            // NomeRazao wins unless it is null or empty. For example, NomeRazao "Nome A" gives
            // "Nome A"; NomeRazao null with ApelidoFantasia "Apelido B" gives "Apelido B".
            return string.IsNullOrEmpty(PessoaFisica.Pessoa.NomeRazao) ? PessoaFisica.Pessoa.ApelidoFantasia : PessoaFisica.Pessoa.NomeRazao;
        }

        //Sobreescreve o metodo para mostrar o nome do Vendedor na Listagem
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
		{
			get
			{
				// The lambdas capture this local. Building them evaluates nothing, so a seller
				// without PessoaFisica raises no error here.
				var entityInstance = this;

				// Names Id and the person's NomeRazao as the display-text members.
				// ApelidoFantasia, which GetDefaultText can also return, is not listed.
				return ExpressionList.New(
					() => entityInstance.Id,
					() => entityInstance.PessoaFisica.Pessoa.NomeRazao);
			}
		}
		#endregion
	}
}
