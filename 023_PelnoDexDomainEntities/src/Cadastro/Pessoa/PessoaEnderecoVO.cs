/*
 * Maps an address of a PessoaVO to table TbCad_PessoaEndereco, with a nullable type, district,
 * neighbourhood, municipality and country, plus a Padrao flag. DefaultText joins the address parts
 * into one comma-separated line. It reads Bairro and Municipio through ?., so a missing reference
 * leaves an empty slot. DefaultTextExpressions lists the same seven values, in the same order, as
 * expression trees.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;
using System.Collections.Generic;

namespace PelnoDex.Domain.Entities.Cadastro.Pessoa
{
  [Table(Name="TbCad_PessoaEndereco", Description="Tabela de Cadastro de Endereços de Pessoas")]
  public class PessoaEnderecoVO : PelnoDexEntity
  {
    #region Propriedades
    [IncrementalKey]
    [Column(Name = "cEndereco", Header = "Código", Description = "Código do Endereço")]
    public virtual double? Id { get; protected set; }

    [BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", Description = "Código da Pessoa")]
    public virtual PessoaVO Pessoa { get; set; }

    [BelongsTo(Name = "cEnderecoTipo", ForeignKey = "cEnderecoTipo", Header = "Código Tipo", Description = "Código do Tipo do Endereço", IsNullable=true, Lazy=true)]
    public virtual PessoaEnderecoTipoVO EnderecoTipo { get; set; }

    [Column(Name = "CEP", Header = "CEP", Description = "CEP do Endereço", IsNullable = true, Length=9)]
    public virtual string Cep { get; set; }

    [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Endereço", Length=200)]
    public virtual string Descricao { get; set; }

    [Column(Name = "Numero", Header = "Número", Description = "Número do Endereço", IsNullable = true, Length=20)]
    public virtual string Numero { get; set; }

    [Column(Name = "Complemento", Header = "Complemento", Description = "Complemento do Endereço", IsNullable=true, Length=60)]
    public virtual string Complemento { get; set; }

    [BelongsTo(Name = "cBairro", Header = "Bairro", ForeignKey = "cBairro", Description = "Código do Bairro do Endereço", IsNullable = true, Lazy = true)]
    public virtual BairroVO Bairro { get; set; }

    [BelongsTo(Name = "cMunicipio", Header = "Município", ForeignKey = "cMunicipio", Description = "Código do Município do Endereço", IsNullable = true, Lazy = true)]
    public virtual MunicipioVO Municipio { get; set; }

    /// <summary>
    /// Pais sets Lazy = false, while Bairro and Municipio above set Lazy = true.
    /// </summary>
    [BelongsTo(Name = "cPais", Header = "País", ForeignKey = "cPais", Description = "Código do País do Endereço", IsNullable = true, Lazy = false)]
    public virtual PaisVO Pais { get; set; }

    [Column(Name = "Distrito", Header = "Distrito", IsNullable = true)]
    public virtual string Distrito { get; set; }

    /// <summary>
    /// Padrao is a plain bool with no IsNullable flag, so a new address starts as false.
    /// </summary>
    [Column(Name = "Padrao", Header = "Padrão", Description = "Padrão do Endereço")]
    public virtual bool Padrao { get; set; }
    #endregion

    #region Sobreescritas
    public override string DefaultText
    {
      // String concatenation turns null parts into empty text, so the separators always remain.
      // For example, Descricao "Rua A", Numero "10", no Complemento or Bairro, Cep "01000-000" and
      // Municipio São Paulo/SP give "Rua A, 10, , , 01000-000, São Paulo - SP". With no Municipio,
      // the line ends in " - ".
      get { return Descricao + ", " + Numero + ", " + Complemento + ", " + Bairro?.Nome + ", " + Cep + ", " + Municipio?.Nome + " - " + Municipio?.Sigla; }
    }

    public override IEnumerable<System.Linq.Expressions.Expression<Func<object>>> DefaultTextExpressions
    {
      get
      {
        // Expression-tree lambdas cannot contain ?., so Bairro.Nome and the Municipio members are
        // written as plain member chains here, unlike in DefaultText.
        var entityInstance = this;

        return ExpressionList.New(() => entityInstance.Descricao,
                                  () => entityInstance.Numero,
                                  () => entityInstance.Complemento,
                                  () => entityInstance.Bairro.Nome,
                                  () => entityInstance.Cep,
                                  () => entityInstance.Municipio.Nome,
                                  () => entityInstance.Municipio.Sigla);
      }
    }
    #endregion
  }
}
