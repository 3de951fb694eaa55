/*
 * Stores one commission share per service item and seller, with its percentage and the time and
 * user that recorded it.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento;

/// <summary>
///     Serviço item comissão rateio
/// </summary>
[Table(Name = "TbOpr_ServicoItemComissaoRateio", Description = "Tabela de Serviço Item Comissão Rateio")]
public class ServicoItemComissaoRateioVO : PelnoDexEntity
{
    #region Properties

    /// <summary>
    /// There is no incremental key, so the two composite parts, cServicoItem and cVendedor,
    /// identify a row, and the same seller can appear only once per service item.
    /// </summary>
    [CompositeKeyPart]
    [BelongsTo(Name = "cServicoItem", ForeignKey = "cServicoItem", Description = "Código Serviço Item")]
    public ServicoItemVO ServicoItem { get; set; }

    [CompositeKeyPart]
    [BelongsTo(Name = "cVendedor", ForeignKey = "cVendedor", Description = "Código Vendedor")]
    public VendedorVO Vendedor { get; set; }

    [Column(Name = "ComissaoPercentual", Header = "Comissão(%)")]
    public decimal ComissaoPercentual { get; set; }

    /// <summary>
    /// IsOnlyDatePart = false keeps the time of day of the recording, not just the date.
    /// </summary>
    [Column(Name = "DataHora", IsOnlyDatePart = false)]
    public DateTime DataHora { get; set; }

    [BelongsTo(Name = "cUsuario", ForeignKey = "cUsuario")]
    public UsuarioVO Usuario { get; set; }

    #endregion Properties
}
