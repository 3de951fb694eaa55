/*
 * Records, per product packaging and company, a shelf location, a free-text characteristics note,
 * and which user set it and when. ProdutoEmbalagem and Empresa together form the composite key, so
 * each packaging has at most one preference row per company. ProdutoFornecedorVW points to this
 * entity through its nullable ProdutoEmbalagemPreferencia reference.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Cadastro.Produto;

[Table(Name = "TbCad_ProdutoEmbalagemPreferencia", Description = "Tabela de Preferências de produtos")]
public class ProdutoEmbalagemPreferenciaVO : PelnoDexEntity
{
    #region Propriedades

    #region Chaves

    [CompositeKeyPart]
    [BelongsTo(Name = "cProdutoEmbalagem", ForeignKey = "cProdutoEmbalagem")]
    public ProdutoEmbalagemVO ProdutoEmbalagem { get; set; }

    [CompositeKeyPart]
    [BelongsTo(Name = "cEmpresa", ForeignKey = "cEmpresa")]
    public EmpresaVO Empresa { get; set; }

    #endregion Chaves

    #region Campos

    /// <summary>
    /// Localizacao is indexed and nullable, so a preference can exist with no location.
    /// </summary>
    [Index]
    [Column(Name = "Localizacao", Header = "Localização", IsNullable = true)]
    public string Localizacao { get; set; }

    [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
    public UsuarioVO Usuario { get; set; }

    /// <summary>
    /// IsOnlyDatePart = false keeps the time of day as well as the date.
    /// </summary>
    [Column(Name = "DataHora", Header = "Data/Hora", IsOnlyDatePart = false)]
    public DateTime? DataHora { get; set; }

    [Column(
        Name = "InformacoesAdicionais",
        Header = "Características",
        Description = "Informações Adicionais do Produto",
        Length = 500,
        IsNullable = true)]
    public string InformacoesAdicionais { get; set; }

    #endregion Campos

    #endregion Propriedades
}
