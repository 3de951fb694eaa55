using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using System;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
    /// <summary>
    /// Workplace and income of a person. Pessoa is marked as a composite key part alongside the
    /// incremental Id. The employer is either a registered company through cEmpresaTrabalhoLocal or
    /// a free name in EmpresaTrabalhoLocalRazaoNome. RendaTotal is computed by the database as
    /// Salario + RendaExtra, for example 2500.00 + 300.00 = 2800.00. Values assigned to it in code
    /// are therefore not the source of the stored total. Profession and function are lazy
    /// references and are not declared nullable. The four boolean flags are stored independently,
    /// so no combination of them is excluded here.
    /// </summary>
    [TableAttribute(Name = "TbCad_PessoaFisicaTrabalhoLocal", Description = "Tabela de Cadastro do Local de Trabalho da Cliente Fisica")]
    public class PessoaFisicaTrabalhoLocalVO : PelnoDexEntity
    {
        #region Atributos de Chaves


        /// <summary>
        /// Código da Entidade Trabalho
        /// </summary>
        [IncrementalKey()]
        [Column(Name = "cTrabalhoLocal", Header = "Código", Description = "Código da Entidade Trabalho")]
        public double? Id { get; protected set; }
        #endregion

        #region Chaves Primárias

        /// <summary>
        /// Código da Pessoa
        /// </summary>
        [CompositeKeyPart()]
        [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa")]
        public PessoaVO Pessoa { get; set; }

        #endregion


        #region Relacionamentos

        /// <summary>
        /// Código da Empresa do Trabalho
        /// </summary>
        [BelongsTo(Name = "cEmpresaTrabalhoLocal", ForeignKey = "cPessoa", Header = "Empresa", Description = "Código da Empresa do Trabalho", IsNullable = true, Lazy = true)]
        public PessoaJuridicaVO EmpresaTrabalhoLocal { get; set; }

        /// <summary>
        /// Nome da Cliente Empresa do Trabalho
        /// </summary>
        [Column(Name = "EmpresaTrabalhoLocalRazaoNome", Header = "Nome/Razão", IsNullable = true, Description = "Nome da Cliente Empresa do Trabalho", Length = 60)]
        public string EmpresaTrabalhoLocalRazaoNome { get; set; }

        /// <summary>
        /// Profissão na Empresa do Trabalho
        /// </summary>
        [BelongsTo(Name = "cTrabalhoProfissao", ForeignKey = "cTrabalhoProfissao", Description = "Profissão na Empresa do Trabalho", Lazy = true)]
        public PessoaFisicaTrabalhoProfissaoVO TrabalhoProfissao { get; set; }

        /// <summary>
        /// Função do Trabalho
        /// </summary>
        [BelongsTo(Name = "cTrabalhoFuncao", ForeignKey = "cTrabalhoFuncao", Header = "Função", Description = "Função do Trabalho", Lazy = true)]
        public PessoaFisicaTrabalhoFuncaoVO PessoaFisicaTrabalhoFuncao { get; set; }
        #endregion
        #region Atributos

        /// <summary>
        /// Fone da Empresa do Trabalho da Cliente Fisica
        /// </summary>
        [Column(Name = "Fone", Header = "Fone", Description = "Fone da Empresa do Trabalho da Cliente Fisica")]
        public string Fone { get; set; }

        /// <summary>
        /// Salário do Trabalho
        /// </summary>
        [Column(Name = "Salario", Header = "Salário", Description = "Salário do Trabalho")]
        public decimal Salario { get; set; }
        /// <summary>
        /// Renda Extra do Trabalho
        /// </summary>
        [Column(Name = "RendaExtra", Header = "Renda Extra", Description = "Renda Extra do trabalho")]
        public decimal RendaExtra { get; set; }

        /// <summary>
        /// Data da Admissao do Trabalho
        /// </summary>
        [Column(Name = "DataAdmissao", Header = "Data da Admissão", Description = "Data da Admissao do trabalho")]
        public DateTime DataAdmissao { get; set; }

        /// <summary>
        /// Renda do Trabalho
        /// </summary>
        [Column(Name = "RendaTotal", Header = "Renda Total", Description = "Renda do trabalho", IsComputed = true, Computed = "(Salario + RendaExtra)")]
        public decimal RendaTotal { get; set; }

        /// <summary>
        /// Funcionario Serviço Publico
        /// </summary>
        [Column(Name = "IsServicoPublico", Header = "É Serviço Público", Description = "É serviço público")]
        public bool IsServicoPublico { get; set; }

        /// <summary>
        /// Funcionario Servidor Publico
        /// </summary>
        [Column(Name = "IsServidorPublico", Header = "É Servidor Público", Description = "É servidor público")]
        public bool IsServidorPublico { get; set; }

        /// <summary>
        /// Funcionario Concursado
        /// </summary>
        [Column(Name = "IsConcursado", Header = "É Concursado", Description = "É serviço público")]
        public bool IsConcursado { get; set; }

        /// <summary>
        /// Funcionario Contratado
        /// </summary>
        [Column(Name = "IsContratado", Header = "É Contratado", Description = "É serviço público")]
        public bool IsContratado { get; set; }

        /// <summary>
        /// Observação
        /// </summary>
        [Column(Name = "Observacao", Header = "Observação", Description = "Observação", Length = 500)]
        public string Observacao { get; set; }

        #endregion

    }
}
